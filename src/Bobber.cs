/*
 * Runs the fishing bobber's bite cycle. StartBobbing starts a coroutine that waits a random time,
 * marks a fish as hooked, starts Flee to drag the bobber, and schedules FishEscaped after a random
 * fight time; these steps raise OnFishGrabBait and OnFishEscape. StopBobbing halts every coroutine
 * and resets the flags. GetRandomFishingItem gives a catch only while the cycle is active with a
 * fish hooked, unless forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class Bobber : MonoBehaviour
{
    public Action OnFishGrabBait;
    public Action OnFishEscape;

    [SerializeField]
    private Interval_Float waitTime;
    [SerializeField]
    private Interval_Float fishFightTime;
    [SerializeField]
    private RandomDropper randomDropper;
    [SerializeField]
    private WaterFloatDravelin2 waterFloat;

    [Title("FMOD")]
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_FishOnHook;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_FishOnHookPole;

    private Throwable rodThrowable;
    private bool active, fishIsOnHook, fishEscaped;

    public bool FishIsOnHook { get => this.fishIsOnHook; }

    private void Awake()
    {
        this.rodThrowable = this.transform.GetComponentInParent<Throwable>();
    }

    public Item_Base GetRandomFishingItem(bool forceFish = false)
    {
        if (!forceFish)
        {
            // After an escape, active is false, so reeling in late returns null.
            if (!this.active || !this.fishIsOnHook)
                return null;
        }

        return this.randomDropper.GetRandomItem();
    }

    public void StartBobbing()
    {
        // Calls made while already active are ignored, so coroutines do not stack.
        if (this.active)
            return;

        this.rodThrowable.throwableObjectBody.isKinematic = true;

        this.active = true;
        this.fishEscaped = false;
        StartCoroutine(FishOnHook(this.waitTime.GetRandomValue()));

        this.eventEmitter_FishOnHook.Stop();
        this.eventEmitter_FishOnHookPole.Stop();
    }

    public void StopBobbing()
    {
        this.active = false;
        this.fishIsOnHook = false;
        // Stops FishOnHook, Flee and FishEscaped together.
        StopAllCoroutines();

        // After an escape the emitters have already been given TriggerQue, so they are left to
        // finish.
        if (!this.fishEscaped)
        {
            if (this.eventEmitter_FishOnHook != null)
                this.eventEmitter_FishOnHook.Stop();

            if (this.eventEmitter_FishOnHookPole != null)
                this.eventEmitter_FishOnHookPole.Stop();
        }
    }

    IEnumerator FishOnHook(float timeDelay)
    { 
        yield return new WaitForSeconds(timeDelay);
        this.waterFloat.setToSurface = false;

        this.fishIsOnHook = true;
        StartCoroutine(this.Flee());
        ParticleManager.PlaySystem("WaterSplash_Hook", this.transform.position + Vector3.up * 0.1f, true);
        this.eventEmitter_FishOnHook.Play();
        this.eventEmitter_FishOnHookPole.Play();

        StartCoroutine(FishEscaped(fishFightTime.GetRandomValue()));

        if (this.OnFishGrabBait != null)
            this.OnFishGrabBait();
    }

    IEnumerator FishEscaped(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        // fishIsOnHook stays true here, so Flee keeps moving the bobber until StopBobbing clears
        // it.
        this.active = false;
        this.fishEscaped = true;

        this.eventEmitter_FishOnHook.TriggerQue();
        this.eventEmitter_FishOnHookPole.TriggerQue();

        if (this.OnFishEscape != null)
            this.OnFishEscape();
    }

    IEnumerator Flee()
    {
        Vector3 fleeDir = UnityEngine.Random.insideUnitSphere;
        // y is between -2 and -1, so the drift always heads downward; x and z come from the unit
        // sphere scaled by 1 to 3.
        fleeDir.y = -1f * UnityEngine.Random.Range(1f, 2f);
        fleeDir.x *= UnityEngine.Random.Range(1f, 3f);
        fleeDir.z *= UnityEngine.Random.Range(1f, 3f);

        Vector3 targetDir = fleeDir;
        // Seconds until a new target direction is picked, from 0 to 1.
        float timer = UnityEngine.Random.value;

        while (fishIsOnHook)
        {
            timer -= Time.deltaTime;

            if (timer <= 0f)
            {
                timer = UnityEngine.Random.value;
                targetDir = UnityEngine.Random.insideUnitSphere;
                targetDir.y = -1f * UnityEngine.Random.Range(1f, 2f);
                targetDir.x *= UnityEngine.Random.Range(1f, 3f);
                targetDir.z *= UnityEngine.Random.Range(1f, 3f);
            }

            // fleeDir eases toward targetDir; at 60 fps each frame closes 5% of the gap (3 ×
            // 1/60).
            fleeDir = Vector3.Lerp(fleeDir, targetDir, Time.deltaTime * 3f);
            this.transform.position += fleeDir * Time.deltaTime;
            yield return null;
        }
    }
}
