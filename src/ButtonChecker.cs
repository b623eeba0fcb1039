/*
 * Judges taps on one lane's hit button. A 2D linecast along the lane finds the falling note, and
 * the hit distance picks the PERFECT, GREAT, BAD or MISS result sent to GameManager.ShowCombo.
 * OnMouseDown makes the first judgement and remembers the note in _nowClick. While the pointer is
 * held over the button, OnMouseOver repeats a PERFECT every clickTimer seconds for a note that is
 * already clicked, or judges again otherwise. Releasing or leaving the button clears _nowClick and
 * the pressed visuals.
 */
using UnityEngine;

public class ButtonChecker : MonoBehaviour
{
    public ButtonSpawner spawner;
    public GameObject _touchEffect;
    public ParticleSystem _touchParticle;
    public LayerMask mask;

    protected SpriteRenderer renderer;
    protected Animator _animator;
    protected float clickTimer;
    protected GameManager _gameManager;
    protected ButtonNote _nowClick;
    protected float range = 1.5f;
    protected float delayTime = 0.5f;

    // Use this for initialization
    void Start()
    {
        _gameManager = FindObjectOfType<GameManager>();
        _animator = GetComponent<Animator>();
        renderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The button is visible, and accepts taps, only while its spawner has at least one active
        // note below local y -25.
        renderer.enabled = spawner.GetActiveNode > 0;
    }

    protected RaycastHit2D CheckButton()
    {
        // The cast starts range below the button and ends five times range above it, so with range
        // 1.5 it spans 9 units, most of them on the side the notes fall from.
        Vector3 startLine = new Vector3(transform.position.x, transform.position.y - range, transform.position.z);
        Vector3 endLine = new Vector3(transform.position.x, transform.position.y + range * 5f, transform.position.z);
        return Physics2D.Linecast(startLine, endLine, mask);
    }

    public void OnMouseDown()
    {
        if (SongManager.Init.Pause || !renderer.enabled)
            return;

        if (_animator)
        {
            _animator.SetBool("Click", true);
        }

        if (_touchEffect != null)
            _touchEffect.SetActive(true);

        RaycastHit2D hit = CheckButton();
        // The repeat interval shrinks as speed grows: a delay of 0.5 and a speed of 0.2 give 0.3
        // s, and the interval never drops below 0.1 s.
        clickTimer = Mathf.Clamp(delayTime - _gameManager.speed, 0.1f, delayTime);

        // A tap with no note under the line still counts as a MISS, which costs health in
        // ShowCombo.
        if (!hit)
        {
            _gameManager.ShowCombo("MISS");
            return;
        }

        ButtonNote note = hit.collider.GetComponent<ButtonNote>();
        if (note == null)
            note = hit.transform.parent.GetComponent<ButtonNote>();

        if (note == null)
        {
            _gameManager.ShowCombo("MISS");
            return;
        }


        if (_nowClick == null || _nowClick != note)
        {
            _nowClick = note;
            // With range 1.5, distance under 1.25 is PERFECT, under 1.75 GREAT, above 2.25 MISS
            // else BAD; linked notes always count PERFECT.
            if (hit.distance - range / 2f < 0.5f || note.link)
                _gameManager.ShowCombo("PERFECT");
            else if (hit.distance - range / 2f < 1f)
                _gameManager.ShowCombo("GREAT");
            else if (hit.distance - range / 2f > range)
                _gameManager.ShowCombo("MISS");
            else
                _gameManager.ShowCombo("BAD");
        }
        else if (_nowClick == note)
        {
            // Hitting the same remembered note again scores PERFECT without any distance check.
            _gameManager.ShowCombo("PERFECT");
        }


        if (_touchParticle != null)
            _touchParticle.Play();


        note.isClick = true;
        // Setting MOVE to false deactivates a short note and puts it back at the spawner origin;
        // long notes keep falling so the hold can continue.
        if (!note.longNote)
            note.MOVE = false;

    }

    public void OnMouseUp()
    {

        _nowClick = null;
        if (_animator)
        {
            _animator.SetBool("Click", false);
        }

        if (_touchEffect != null)
            _touchEffect.SetActive(false);
    }

    public void OnMouseOver()
    {
        if (SongManager.Init.Pause)
            return;

        if (!Input.GetMouseButton(0))
            return;

        // Counts down only while the mouse button is held and the game is not paused.
        clickTimer -= Time.deltaTime;
        if (clickTimer < 0f)
        {
            if (_nowClick != null && _nowClick.isClick)
            {
                _gameManager.ShowCombo("PERFECT");
                if (_touchParticle != null)
                    _touchParticle.Play();
            }
            else
                OnMouseDown();

            clickTimer = Mathf.Clamp(delayTime - _gameManager.speed, 0.1f, delayTime);
        }
    }

    private void OnMouseExit()
    {
        _nowClick = null;

        if (_animator)
        {
            _animator.SetBool("Click", false);
        }

        if (_touchEffect != null)
            _touchEffect.SetActive(false);
    }

    protected void OnDrawGizmosSelected()
    {
        Vector3 startLine = new Vector3(transform.position.x, transform.position.y - range, transform.position.z);
        // Draws from range below to range above, a shorter span than the one CheckButton casts.
        Vector3 endLine = new Vector3(transform.position.x, transform.position.y + range, transform.position.z);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(startLine, endLine);
    }
}
