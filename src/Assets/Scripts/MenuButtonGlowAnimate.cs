/*
 * Pulses a button's glow sprite at random intervals. After a wait drawn between intervalMin and
 * intervalMax, Update smooth-damps the alpha toward 1, switches near maxglow to fading down to
 * minglow, then resets to idle and draws a new wait. Pressing the button forces the alpha to 1 and
 * releasing sets it to minglow; both cancel any pulse and restart the wait.
 */
using UnityEngine;

public class MenuButtonGlowAnimate : MonoBehaviour
{
    public tk2dSlicedSprite glow;
    public tk2dBaseSprite spriteglow;

    public float speed;

    public float timeOffset;
    public float intervalMin = 4f;
    public float intervalMax = 10f;
    public bool animate = false;
    public float minglow;
    public float maxglow = 1f;

    tk2dUIItem button;

    enum States
    {
        idle,
        animateIn,
        animateOut,
    }

    private States state = States.idle;
    private Color glowColor;

    
    private float oldTime;
    private float eventInterval;
    private float[] velo = new float[2];

    void Start()
    {
        // When glow is assigned, it replaces spriteglow, so only one of the two needs setting.
        if (glow != null)
        {
            spriteglow = glow;
        }
        button = GetComponent<tk2dUIItem>();
        if (button != null)
        {
            button.OnDown += OnDown;
            button.OnUp += OnUp;
        }
        glowColor = spriteglow.color;
        oldTime = Time.time + timeOffset;
        SetEventInterval();
    }

    void SetEventInterval()
    {
        eventInterval = Random.Range(intervalMin, intervalMax);
    }

    void Reset()
    {
        state = States.idle;
        oldTime = Time.time;
        SetEventInterval();
    }

    void OnDown()
    {
        glowColor.a = 1f;
        spriteglow.color = glowColor;
        Reset();
    }

    void OnUp()
    {
        glowColor.a = minglow;
        spriteglow.color = glowColor;
        Reset();
    }

    void Update()
    {
        if (Time.time - oldTime > eventInterval)
        {
            // Pushes the deadline out so the trigger fires once per wait; Reset later draws a
            // fresh interval.
            eventInterval = 999999;
            animate = true;
        }

        if (animate && state == States.idle)
        {
            state = States.animateIn;
            animate = false;
        }

        if (state == States.animateIn)
        {
            // SmoothDamp aims at 1, but the switch happens at maxglow - 0.05, so with a maxglow
            // below 1 the pulse turns before reaching full. velo holds separate velocities for the
            // rise and the fall.
            glowColor.a = Mathf.SmoothDamp(glowColor.a, 1, ref velo[0], speed * Time.deltaTime);
            if (glowColor.a >= maxglow - 0.05f)
            {
                glowColor.a = maxglow;
                state = States.animateOut;
            }
            spriteglow.color = glowColor;
        }
        if (state == States.animateOut)
        {
            glowColor.a = Mathf.SmoothDamp(glowColor.a, minglow, ref velo[1], speed * Time.deltaTime);
            if (glowColor.a <= minglow + 0.05f)
            {
                glowColor.a = minglow;
                Reset();
            }
            spriteglow.color = glowColor;
        }
    }
}
