/*
 * Shows the splash scene for duration seconds, 1.5 by default, then loads the Main Menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    public float duration = 1.5f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(duration);
        SceneManager.LoadScene("Main Menu");
    }

    void Update()
    {

    }
}
