/*
 * One pooled falling note, whose MOVE setter both spawns and recycles it. Setting MOVE to true
 * activates the note and rolls whether it becomes a hold note, sizing the collider and trail line
 * to match. Setting it to false deactivates the note and returns it to its parent's origin. While
 * the note is active and the game is unpaused, Update moves it down at GameManager's speed.
 * SetLink stretches a short note up to a later note so both read as one linked hold.
 */
using UnityEngine;

public class ButtonNote : MonoBehaviour {

    public bool isClick;
    public bool longNote;
    public float increaser { get; private set; }
    public LineRenderer line;
    public Color baseColor;
    protected bool _move;
    protected GameManager _gameManager;
    protected BoxCollider2D _box;
    public ButtonNote link;

    /// <summary>
    /// These are only defaults; Awake replaces them with the current difficulty's values from
    /// SongManager.
    /// </summary>
    protected int minHold = 2;
    protected int maxHold = 5;
    protected float chanceHold = 20f;

    // Use this for initialization
    void Awake () {
        _gameManager = FindObjectOfType<GameManager>();
        _box = GetComponent<BoxCollider2D>();

        minHold = SongManager.Init.minHold;
        maxHold = SongManager.Init.maxHold;
        chanceHold = SongManager.Init.chanceHold;
    }

    // Update is called once per frame
    void Update () {
        if(!_move || SongManager.Init.Pause)
            return;

        // speed is the fall per 1/60 s frame, scaled by deltaTime so fall speed does not depend on
        // frame rate.
        transform.Translate(Vector3.down * _gameManager.speed * Time.deltaTime * 60f);
    }

    public void SetLink(ButtonNote note){
        link = note;
        // increaser is the vertical gap to the linked note; a gap of 4 gives a collider 7 high,
        // centred 2 up, so it reaches the later note.
        increaser = note.transform.position.y - transform.position.y;
        _box.offset = new Vector2(0, increaser/2f);
        _box.size = new Vector3(1f, 3f + increaser);
        line.SetColors(baseColor, note.baseColor);
        line.SetPosition(1, new Vector3(transform.position.x - note.transform.position.x, note.transform.position.y - transform.position.y, 0));
        longNote = true;
    }

    public bool MOVE{
        set {
            if(_box == null)
                _box = GetComponent<BoxCollider2D>();
        
            _move = value;
            link = null;
            gameObject.SetActive(_move);
            if(_move){
                if( Random.Range(0, 100) < chanceHold){
                    // Integer Random.Range excludes its maximum, so with min 2 and max 5 the hold
                    // length is 2, 3 or 4.
                    increaser = Random.Range(minHold, maxHold);
                    _box.offset = new Vector2(0, increaser/2f);
                    _box.size = new Vector3(1f, 3f + increaser);
                    line.SetColors(baseColor, baseColor);
                    line.SetPosition(1, new Vector3(0, increaser + 1, 0));
                    longNote = true;
                }
                else{
                    _box.offset = Vector3.zero;
                    _box.size = new Vector3(1,  2, 1);
                    increaser = 0;
                    line.SetPosition(1, Vector3.zero);
                    longNote = false;
                }
            }
            else{
                isClick = false;
                transform.localPosition = Vector3.zero;
            }
        }
    }
}
