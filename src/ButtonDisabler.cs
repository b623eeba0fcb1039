/*
 * A trigger past the hit line: each note leaving it is returned to its pool, and a note that was
 * never clicked also counts as a MISS.
 */
using UnityEngine;

public class ButtonDisabler : MonoBehaviour
{
    protected GameManager _gameManager;

    // Use this for initialization
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnTriggerExit2D(Collider2D col)
    {
        ButtonNote _note = col.GetComponent<ButtonNote>();
        if (_note != null)
        {
            if (!_note.isClick)
                _gameManager.ShowCombo("MISS");

            _note.MOVE = false;
        }
    }
}
