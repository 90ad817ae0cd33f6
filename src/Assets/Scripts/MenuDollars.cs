/*
 * Shows the player's dollar total as text and, whenever Money reports a change, rolls the shown
 * number toward the new total over speed seconds while emitting particles at the icon. Start
 * subscribes to the change event and OnDestroy unsubscribes, so callbacks stop once the object is
 * gone. The Animate coroutine and OnDollarsChange share isAnimate, value and velo.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuDollars : MonoBehaviour
{
    public ParticleSystem particle;
    public Transform icon;
    /// <summary>
    /// Length in seconds of the roll animation, and also the starting smooth time passed to
    /// SmoothDamp.
    /// </summary>
    public double speed = 1;
    private tk2dTextMesh textMesh;
    /// <summary>
    /// Number currently displayed, which lags behind Money.Dollars while Animate runs.
    /// </summary>
    private double value;
    private NumberFormatInfo numberFormatInfo;

    private bool isAnimate;

    private void Start() {
        textMesh = GetComponent<tk2dTextMesh>();

        value = Money.Dollars;
        // Cloned so the invariant format can be edited; with a space separator and zero decimals,
        // 1234567.8 renders as "1 234 568".
        numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormatInfo.NumberGroupSeparator = " ";
        numberFormatInfo.NumberDecimalDigits = 0;
        Money.OnDollarsChange += OnDollarsChange;

        isAnimate = false;
        value = Money.Dollars;
        SetMesh();
    }

    private void OnDestroy() {
        Money.OnDollarsChange -= OnDollarsChange;
    }

    public void OnDollarsChange() {
        if (!isAnimate) {
            StartCoroutine("Animate");
        } else {
            // A change arriving mid-animation cancels the roll and jumps straight to the new total
            // with one burst of particles.
            try {
                StopCoroutine("Animate");
            } catch {
                Debug.Log("Cant stop Coroutine");
            }

            particle.transform.position = icon.position;
            particle.Emit(4);
            value = Money.Dollars;
            SetMesh();
            isAnimate = false;
        }        
    }

    private IEnumerator Animate() {
        isAnimate = true;

        particle.transform.position = icon.position;
        particle.Emit(4);

        float i = 0;
        while (i < speed) {
            // Smooth time is the time left, so damping tightens as the loop nears speed seconds;
            // with speed 1, after 0.75 s it is 0.25.
            value = SmoothDamp(value, Money.Dollars, ref velo, speed - i);
            SetMesh();
            yield return 0;
            i += Time.deltaTime;
        }
        // Snaps to the exact total, since damping can stop short of it when the loop ends.
        value = Money.Dollars;
        SetMesh();

        isAnimate = false;
    }

    private void SetMesh() {
        textMesh.text = value.ToString("n", numberFormatInfo);
        textMesh.Commit();
    }

    private double velo;

    /// <summary>
    /// Double-precision form of Unity's Mathf.SmoothDamp; velocity carries between calls through
    /// the ref argument, and each step uses Time.deltaTime.
    /// </summary>
    public static double SmoothDamp(double current, double target, ref double currentVelocity, double smoothTime) {
        double deltaTime = Time.deltaTime;
        double maxSpeed = double.PositiveInfinity;
        smoothTime = Math.Max(0.0001f, smoothTime);
        double omega = 2.0 / smoothTime;
        double x = omega * deltaTime;
        // Polynomial approximation of e^-x, used as the per-frame decay factor.
        double exp = 1.0 / (1.0 + x + 0.47999998927116394 * x * x + 0.23499999940395355 * x * x * x);
        double change = current - target;
        double originalTarget = target;
        // maxSpeed is infinite, so max is infinite and Clamp leaves change as it is.
        double max = maxSpeed * smoothTime;
        double clampedChange = Clamp(change, -max, max);
        target = current - clampedChange;
        double temp = (currentVelocity + omega * clampedChange) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        double output = target + (clampedChange + temp) * exp;
        // If this step passed the target, it stops exactly on it and sets the velocity to zero.
        if (originalTarget - current > 0.0 == output > originalTarget) {
            output = originalTarget;
            currentVelocity = (output - originalTarget) / deltaTime;
        }
        return output;
    }

    public static double Clamp(double value, double min, double max) {
        if (value < min) {
            value = min;
        } else if (value > max) {
            value = max;
        }
        return value;
    }
}
