/*
 * Drives a player's survival stats on top of the health stat it inherits. Only the local player's
 * Update refreshes the health, hunger and thirst sliders, pulses the post-processing effects, and
 * starts or stops looping warning sounds. While the player is alive outside Creative mode, Update
 * then drains or regenerates stat_health each frame by a fixed priority. Damage reaches
 * OnDamageTaken through the event subscribed in Start: the local player gets screen feedback and
 * remote copies get blood particles. When the local player dies, the host sends PlayerKilled to
 * the others and kills the player itself, while a client only sends the message by SendP2P.
 */
using EZCameraShake;
using FMODUnity;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

public class PlayerStats : Network_Entity
{
    /// <summary>
    /// Used only on remote copies of the player, where it is moved to the hit point and turned
    /// along the hit normal before playing.
    /// </summary>
    [SerializeField, Title("Components")]
    private ParticleSystem bloodParticles;

    [Title("Stats")]
    public Stat_Hunger stat_hunger;
    public Stat_Thirst stat_thirst;
    public Stat_Oxygen stat_oxygen;
    [SerializeField] private Stat_WellBeing stat_wellBeing;

    /// <summary>
    /// The min and max of each interval are the two effect values that the sine pulse in
    /// HandleUIFeedback swings between.
    /// </summary>
    [SerializeField] private Interval_Float vignetteInterval;
    [SerializeField] private Interval_Float aberationInterval;
    [SerializeField] private Interval_Float saturationInterval;
    [SerializeField] private BloodSplatterAsset bloodSplatterSettings;
    [SerializeField] private CameraShakerAsset cameraShakeSettings;

    [Title("Settings")]
    [SerializeField] private float healthLostPerSecondDrowning = 1;
    [SerializeField] private float healthLostPerSecondWellbeing = 1;
    [SerializeField] private float healthLostPerSecondZeroed = 1;

    /// <summary>
    /// Angular speed of the pulse, used as Mathf.Sin(sineTime * sineFrequency). With 1, one full
    /// cycle takes about 6.28 seconds of accumulated sineTime.
    /// </summary>
    [SerializeField, Title("Feedback")] private float sineFrequency = 1;
    /// <summary>
    /// The wait comes before each play inside PlaySoundOnInterval, so the first sound is heard only
    /// after one full interval.
    /// </summary>
    [SerializeField, Title("How often should the feedback sounds be played?"), SuffixLabel("Sec", true)] private float soundIntervall = 3;

    //FMOD sound playing
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_Damaged;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_Drowning;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_Thirsty;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_Hungry;
    [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_LowBreath;

    //Coroutine sound playing
    private Coroutine coroutine_hungrySound;
    /// <summary>
    /// Each coroutine handle here is non-null exactly while its loop runs. HandleSoundFeedback
    /// relies on that to start a loop only once and to stop it when its condition clears.
    /// </summary>
    private Coroutine coroutine_thirstySound;
    private Coroutine coroutine_lowBreathSound;
    private Coroutine coroutine_drowningSound;

    //Refrences
    private CanvasHelper canvas;
    private Network_Player playerNetwork;
    /// <summary>
    /// Taken from the Settings component. With no Settings it stays null and HandleUIFeedback
    /// returns without touching any effect.
    /// </summary>
    private PostProcessingProfile postEffects;

    //Private variables
    private float sineTime;

    private void Start()
    {
        // Subscribed first, so damage dealt from now on routes into OnDamageTaken.
        OnDamageTakenEvent += OnDamageTaken;

        canvas = ComponentManager<CanvasHelper>.Value;
        Settings settings = ComponentManager<Settings>.Value;
        if (settings != null) { postEffects = settings.graphicsBox.postEffects; }

        playerNetwork = GetComponent<Network_Player>();

        Network_Host_Entities.AddNetworkEntity(this);

        if (playerNetwork != null && playerNetwork.currentModel != null)
        {
            // The enum is cast to int and stored as float because the FMOD parameter takes a
            // float. Every emitter gets the same character value.
            float voiceType = (int)playerNetwork.currentModel.voiceType;
            eventEmitter_Damaged.SetParameter("character", voiceType);
            eventEmitter_Drowning.SetParameter("character", voiceType);
            eventEmitter_Thirsty.SetParameter("character", voiceType);
            eventEmitter_Hungry.SetParameter("character", voiceType);
            eventEmitter_LowBreath.SetParameter("character", voiceType);
        }
    }

    private void Update()
    {
        // Stats, UI and sounds are simulated only on the owning machine; remote copies skip all of
        // it.
        if (!playerNetwork.IsLocalPlayer)
            return;

        // Feedback runs before the death check, so the sliders still update while dead and
        // HandleSoundFeedback can stop every sound loop.
        UpdateUISliders();
        HandleUIFeedback();
        HandleSoundFeedback();

        if (IsDead)
            return;

        // Creative mode pins well-being to Good and skips all drain and regeneration, so health
        // does not change here.
        if (GameManager.GameMode == GameMode.Creative)
        {
            Stat_WellBeing.Factor = WellBeing.Good;
            UpdateUISliders();
            HandleUIFeedback();
            return;
        }

        SetOxygenUI();

        // Only the first matching branch applies per frame. With oxygen and hunger both empty,
        // only healthLostPerSecondDrowning is taken; with the default of 1 that is 1 health per
        // second at any frame rate, because it is scaled by deltaTime.
        if (stat_oxygen.IsZero)
        {
            stat_health.Value -= healthLostPerSecondDrowning * Time.deltaTime;
        }
        else if (stat_hunger.IsZero || stat_thirst.IsZero)
        {
            stat_health.Value -= healthLostPerSecondZeroed * Time.deltaTime;
        }
        else if (!stat_thirst.MeetsWellBeing && !stat_hunger.MeetsWellBeing)
        {
            // Reached only when both hunger and thirst are below the limit but neither is empty;
            // one low stat alone causes no drain.
            stat_health.Value -= healthLostPerSecondWellbeing * Time.deltaTime;
        }
        else if (Stat_WellBeing.Factor != WellBeing.Bad)
        {
            // Regeneration needs oxygen, hunger and thirst all non-empty and well-being not Bad.
            // Stat_Health.Regenerate triples its rate while health itself is below the well-being
            // limit.
            stat_health.Regenerate();
        }

        // Checked again after the drain so a death caused this frame is broadcast at once. From
        // the next frame the earlier IsDead check returns before this point, so the broadcast
        // happens once.
        if (IsDead)
        {
            Message_NetworkBehaviour killedPlayer = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
            if (Dravelin_Network.IsHost)
            {
                // The host tells every other peer and then kills its own player directly; a client
                // only sends the message and does not call Kill itself.
                playerNetwork.Network.RPC(killedPlayer, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                playerNetwork.PlayerScript.Kill(false);
            }
            else
            {
                playerNetwork.SendP2P(killedPlayer, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    //When eating, all stats are updated
    public void Consume(Item_Base edibleItem)
    {
        // Consume can run before Start has cached the reference, so it is fetched here when still
        // null.
        if (playerNetwork == null)
            playerNetwork = GetComponent<Network_Player>();

        if (playerNetwork.IsLocalPlayer)
        {
            // Stats change only for the local player and only for a non-zero yield, but the chew
            // or drink sound below plays on every copy.
            if (edibleItem.settings_consumeable.HungerYield != 0f)
                stat_hunger.Eat(edibleItem);
            if (edibleItem.settings_consumeable.ThirstYield != 0f)
                stat_thirst.Drink(edibleItem);
        }

        // SaltWater shares the drink sound with Water; any other food type plays nothing.
        switch (edibleItem.settings_consumeable.FoodType)
        {
            case FoodType.Food:
                FMODUnity.RuntimeManager.PlayOneShotAttached(stat_hunger.FMOD_Event_Chew, this.gameObject);
                break;
            case FoodType.SaltWater:
            case FoodType.Water:
                FMODUnity.RuntimeManager.PlayOneShotAttached(stat_thirst.FMOD_Event_Drink, this.gameObject);
                break;
            default:
                break;
        }
    }

    private void UpdateUISliders()
    {
        // Looked up again each frame because the canvas may not have existed when Start ran.
        if (canvas == null)
            canvas = ComponentManager<CanvasHelper>.Value;

        if (canvas == null)
            return;

        //Health
        canvas.healthSlider.SetValue(stat_health.NormalValue);

        //Hunger
        canvas.hungerSlider.SetValue(stat_hunger.NormalValue);
        // The second value is the fill of the separate target stat, set alongside the current
        // fill.
        canvas.hungerSlider.SetTargetValue(stat_hunger.stat_targetHunger.NormalValue);

        //Thirst
        canvas.thirstSlider.SetValue(stat_thirst.NormalValue);
        canvas.thirstSlider.SetTargetValue(stat_thirst.stat_targetThirst.NormalValue);
    }

    private void HandleUIFeedback()
    {
        if (postEffects == null)
            return;

        // Any one of thirst, hunger or health below the well-being limit turns the pulsing
        // vignette and aberration on.
        bool outsideMaxValueScope = !stat_thirst.MeetsWellBeing || !stat_hunger.MeetsWellBeing || !stat_health.MeetsWellBeing;

        // The settings are copied out, edited, and written back at the end of the method; without
        // those final assignments the edits would not reach the profile.
        VignetteModel.Settings vignette = postEffects.vignette.settings;
        ChromaticAberrationModel.Settings chromaticAberration = postEffects.chromaticAberration.settings;
        ColorGradingModel.Settings colorGrading = postEffects.colorGrading.settings;

        // The wave is taken from sineTime before it advances this frame, so each frame uses the
        // previous frame's phase.
        float sineWave = Mathf.Sin(sineTime * sineFrequency);

        if (outsideMaxValueScope)
        {
            sineTime += Time.deltaTime;
            postEffects.vignette.enabled = true;
            postEffects.chromaticAberration.enabled = true;
            vignette.intensity = Helper.MapValue(-1, 1, sineWave, vignetteInterval.minValue, vignetteInterval.maxValue);
            chromaticAberration.intensity = Helper.MapValue(-1, 1, sineWave, aberationInterval.minValue, aberationInterval.maxValue);
        }
        else
        {
            // While recovering, sineTime keeps advancing until the wave is close to its low point
            // of -1, so the next episode starts the pulse from the bottom instead of mid-cycle.
            if (sineWave > -0.98f)
                sineTime += Time.deltaTime;

            // Lerping by deltaTime moves the intensity toward 0 by about that fraction each frame.
            // Once it falls below 0.05 it is snapped to 0 and the effect disabled.
            vignette.intensity = Mathf.Lerp(vignette.intensity, 0, Time.deltaTime);
            chromaticAberration.intensity = Mathf.Lerp(chromaticAberration.intensity, 0, Time.deltaTime);
            if (vignette.intensity < 0.05f)
            {
                vignette.intensity = 0;
                postEffects.vignette.enabled = false;
            }
            if (chromaticAberration.intensity < 0.05f)
            {
                chromaticAberration.intensity = 0;
                postEffects.chromaticAberration.enabled = false;
            }
        }

        if (!stat_health.MeetsWellBeing)
        {
            // The wave is negated, so saturation runs opposite to the vignette and aberration
            // pulse.
            colorGrading.basic.saturation = Helper.MapValue(-1, 1, sineWave * -1, saturationInterval.minValue, saturationInterval.maxValue);
        }
        else
        {
            // Saturation eases back toward 1 once health recovers, but unlike the other effects it
            // is never disabled.
            colorGrading.basic.saturation = Mathf.Lerp(colorGrading.basic.saturation, 1, Time.deltaTime);
        }

        postEffects.vignette.settings = vignette;
        postEffects.chromaticAberration.settings = chromaticAberration;
        postEffects.colorGrading.settings = colorGrading;
    }

    private void HandleSoundFeedback()
    {
        // Death stops all four loops and clears their handles, so they can start again after a
        // respawn.
        if (playerNetwork.PlayerScript.IsDead)
        {
            if (coroutine_thirstySound != null) { StopCoroutine(coroutine_thirstySound); coroutine_thirstySound = null; }
            if (coroutine_hungrySound != null) { StopCoroutine(coroutine_hungrySound); coroutine_hungrySound = null; }
            if (coroutine_lowBreathSound != null) { StopCoroutine(coroutine_lowBreathSound); coroutine_lowBreathSound = null; }
            if (coroutine_drowningSound != null) { StopCoroutine(coroutine_drowningSound); coroutine_drowningSound = null; }
            return;
        }

        // Each warning loop starts once when its stat drops below the limit and stops when the
        // stat recovers.
        if (!stat_thirst.MeetsWellBeing)
        {
            if (coroutine_thirstySound == null)
                coroutine_thirstySound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Thirsty));
        }
        else if (coroutine_thirstySound != null) { StopCoroutine(coroutine_thirstySound); coroutine_thirstySound = null; }

        if (!stat_hunger.MeetsWellBeing)
        {
            if (coroutine_hungrySound == null)
                coroutine_hungrySound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Hungry));
        }
        else if (coroutine_hungrySound != null) { StopCoroutine(coroutine_hungrySound); coroutine_hungrySound = null; }

        //Heavy breathing/drowning
        if (stat_oxygen.NormalValue == 0)
        {
            // An empty oxygen bar swaps the low-breath loop for the drowning loop; no branch
            // leaves both running.
            if (coroutine_lowBreathSound != null) { StopCoroutine(coroutine_lowBreathSound); coroutine_lowBreathSound = null; }
            if (coroutine_drowningSound == null)
                coroutine_drowningSound = StartCoroutine(PlaySoundOnInterval(eventEmitter_Drowning));
        }
        else if (!stat_oxygen.MeetsWellBeing)
        {
            if (coroutine_drowningSound != null) { StopCoroutine(coroutine_drowningSound); coroutine_drowningSound = null; }
            if (coroutine_lowBreathSound == null)
                coroutine_lowBreathSound = StartCoroutine(PlaySoundOnInterval(eventEmitter_LowBreath));
        }
        else
        {
            if (coroutine_lowBreathSound != null) { StopCoroutine(coroutine_lowBreathSound); coroutine_lowBreathSound = null; }
            if (coroutine_drowningSound != null) { StopCoroutine(coroutine_drowningSound); coroutine_drowningSound = null; }
        }
    }

    private void SetOxygenUI()
    {
        // The fatigue slider shows oxygen used: with 30% oxygen left it gets 0.7, and it is shown
        // only while that value is above 0.
        float value = 1f - stat_oxygen.NormalValue;
        if (canvas != null)
        {
            canvas.SetFatigueSlider(value);
            canvas.SetFatigueSlider(value > 0);
        }
    }

    public override void Damage(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        base.Damage(damage, hitPoint, hitNormal, damageType);
    }

    private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // The hurt sound is skipped when the hit was fatal.
        if (!IsDead)
            eventEmitter_Damaged.Play();

        if (playerNetwork.IsLocalPlayer)
        {
            // Only shark and enemy hits shake the camera, but every hit on the local player shows
            // the blood splatter below.
            if (damageType == EntityType.Shark || damageType == EntityType.Enemy)
                CameraShaker.Instance.Shake(cameraShakeSettings.ShakerInstance);

            //Track how many times the player has been bitten by the shark
            if (damageType == EntityType.Shark)
            {
                // The counter is pre-incremented, so the stored stat already includes this bite.
                AchievementHandler.SetStat(StatType.stat_shark_bitePlayer, ++AchievementHandler.Stat_shark_bitePlayer);
            }

            canvas.SetBloodSplatter(bloodSplatterSettings);
            // A fatal hit is announced the same way Update announces death from draining. The
            // health slider is refreshed first, with the value shown to one decimal.
            if (IsDead)
            {
                canvas.healthSlider.SetValue(stat_health.NormalValue, stat_health.Value.ToString("F1"));


                Message_NetworkBehaviour killedPlayer = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
                if (Dravelin_Network.IsHost)
                {
                    playerNetwork.Network.RPC(killedPlayer, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    playerNetwork.PlayerScript.Kill(false);
                }
                else
                {
                    playerNetwork.SendP2P(killedPlayer, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            // Remote copies show world-space blood at the hit, facing along the surface normal.
            bloodParticles.transform.position = hitPoint;
            bloodParticles.transform.rotation = Quaternion.LookRotation(hitNormal);
            bloodParticles.Play();
        }
    }

    /// <summary>
    /// Loops until HandleSoundFeedback stops it. Each pass waits soundIntervall seconds and then
    /// plays, so a 3 second setting plays at 3, 6 and 9 seconds after starting.
    /// </summary>
    private IEnumerator PlaySoundOnInterval(FMODUnity.StudioEventEmitter emitter)
    {
        while (true)
        {
            yield return new WaitForSeconds(soundIntervall);
            emitter.Play();
        }
    }
}
