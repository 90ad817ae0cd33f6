/*
 * Shows the player's crystal balance as a number that eases toward Money.Cry over speed seconds
 * whenever the balance changes, emitting particles at the icon. Start subscribes to
 * Money.OnCryChange and OnDestroy removes the subscription. The Animate coroutine and OnCryChange
 * share value, velo and isAnimate, so a change that arrives mid-animation stops the coroutine and
 * snaps the display instead of restarting the animation.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class MenuCry : MonoBehaviour
{
    public double speed = 1.0f;
    public ParticleSystem particle;
    public Transform icon;

    private tk2dTextMesh textMesh;
    private double value;
    private NumberFormatInfo numberFormatInfo;
    private bool isAnimate;


    private double velo;

    void Start()
    {
        textMesh = GetComponent<tk2dTextMesh>();
        value = Money.Cry;

        // The invariant format is cloned so it can be edited. A space group separator and zero
        // decimals turn 1234567.4 into "1 234 567".
        numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = 0;

        Money.OnCryChange += OnCryChange;
        isAnimate = false;
        value = Money.Cry;
        SetMesh();
    }

    void OnDestroy()
    {
        Money.OnCryChange -= OnCryChange;
    }

    public void OnCryChange()
    {
        if (!isAnimate)
        {
            // Started by name so that StopCoroutine("Animate") below can find it.
            StartCoroutine("Animate");
        }
        else
        {
            try
            {
                StopCoroutine("Animate");
            }
            catch
            {
                Debug.Log("Cant stop Coroutine");
            }
            particle.transform.position = icon.position;
            particle.Emit(4);

            value = Money.Cry;
            SetMesh();
            isAnimate = false;
        }
    }

    IEnumerator Animate()
    {
        isAnimate = true;
        particle.transform.position = icon.position;
        particle.Emit(4);
        // i adds up frame time, and speed - i is the smoothing time left, so the easing tightens
        // as the deadline nears.
        for (float i = 0; i < speed; i += Time.deltaTime)
        {
            value = MenuDollars.SmoothDamp(value, Money.Cry, ref velo, speed - i);
            SetMesh();
            yield return 0;
        }

        value = Money.Cry;
        SetMesh();
        isAnimate = false;
    }

    void SetMesh()
    {
        textMesh.text = value.ToString("n", numberFormatInfo);
        textMesh.Commit();
    }
}
