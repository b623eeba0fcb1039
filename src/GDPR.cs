using UnityEngine;
using DoozyUI;

public class GDPR : MonoBehaviour {

    protected UIElement uiGDPR;

	// Use this for initialization
	void Start () {
        uiGDPR = GetComponent<UIElement>();

        // Consent already stored: hide the panel instantly with no animation.
        if(PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            uiGDPR.Hide(true);
        }
	}

    public void Agree()
    {
        // Only stores consent; hiding the panel is left to the UI element.
        PlayerPrefs.SetInt("GDPR", 1);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
