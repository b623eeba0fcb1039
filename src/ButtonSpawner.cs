/*
 * Pools the notes for one lane. Start creates 50 inactive copies of the prefab as children.
 * SpawnButton reuses the first inactive one, grows the list when all are in play, and activates
 * the note through MOVE. CheckDone and GetActiveNode scan the pool, so GameManager can wait for a
 * lane to empty and ButtonChecker can tell whether any note is in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSpawner : MonoBehaviour {

    public ButtonNote prefabButton;
    protected List<ButtonNote> _listButton;
    protected int numOfSpawn = 50;

	// Use this for initialization
	void Start () {
        InstantiateButton();
    }

    protected void InstantiateButton()
    {
        _listButton = new List<ButtonNote>();
        for(int i = 0; i < numOfSpawn; i++)
        {
            ButtonNote _temp = Instantiate(prefabButton).GetComponent<ButtonNote>();
            _temp.transform.parent = transform;
            _temp.transform.position = transform.position;
            _temp.transform.localScale = Vector3.one;
            _temp.gameObject.SetActive(false);
            _listButton.Add(_temp);
        }
    }

    public ButtonNote SpawnButton()
    {
        ButtonNote note = null;
        for(int i = 0; i < _listButton.Count; i++)
        {
            // activeInHierarchy marks a note as in use, because setting MOVE to false deactivates
            // the object once it is hit or leaves the play area.
            if (!_listButton[i].gameObject.activeInHierarchy)
            {
                note = _listButton[i];
                break;
            }
                
        }

        if (note == null)
        {
            ButtonNote _temp = Instantiate(prefabButton).GetComponent<ButtonNote>();
            _temp.transform.parent = transform;
            _temp.transform.position = transform.position;
            _temp.transform.localScale = Vector3.one;
            _temp.gameObject.SetActive(false);
            _listButton.Add(_temp);
            note = _temp;
        }

        note.MOVE = true;
        return note;
    }

    public bool CheckDone(){
        bool active = true;
        for(int i = 0; i < _listButton.Count; i++)
        {
            if (_listButton[i].gameObject.activeInHierarchy)
            {
                active = false;
                break;
            }

        }
        return active;
    }

    public int GetActiveNode{
        get{
            int active = 0;
            for(int i = 0; i < _listButton.Count; i++)
            {
                if (_listButton[i].gameObject.activeInHierarchy)
                {
                    // Only notes that have fallen more than 25 units below the spawner are
                    // counted, so a note still high above does not enable the button.
                    if(_listButton[i].transform.localPosition.y < -25f)
                        active ++;
                }

            }
            return active;
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}
