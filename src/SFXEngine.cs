/*
 * Plays sound effects and background music through a single instance published as Instance. Awake
 * keeps the AudioSource already on the object for general effects and adds one for music and one
 * for each of the four UI sound kinds. PlaySFX maps a string id to a clip array through a lazily
 * built static map, picks one clip at random and plays it on the caller's source, on the matching
 * UI source, or on the default. PlayMusic fades the menu track in or out with DOTween and
 * remembers whether it is playing, so a repeated play or stop request starts no new fade.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class SFXEngine : MonoBehaviour
{
    // NOTE: this is important, since it will be referencing scriptable objects that cannot
    // have a specific instance per scene.
    public static SFXEngine Instance
    {
        get;
        private set;
    }

    public AudioClip[] emptySiteTapSounds;
    public AudioClip[] spawnedBuilding;
    public AudioClip[] spawnedVillager;
    public AudioClip[] spawnedWarrior;
    public AudioClip[] spawnedWarriorFemale;
    public AudioClip[] hitWarriorFemale;
    public AudioClip[] spawnedEnemy;
    public AudioClip[] deathScreams;
    public AudioClip[] deathScreamsWoman;
    public AudioClip[] warriorAbility;
    public AudioClip[] archerArrow;
    public AudioClip[] meleeSwordSounds;
    public AudioClip[] meleeSwordWhooshSounds;
    public AudioClip[] thuds;
    public AudioClip[] rockExplosions;
    public AudioClip[] footSteps;
    public AudioClip[] uiButtonClick;
    public AudioClip[] uiPopup;
    public AudioClip[] uiMessagePopup;
    public AudioClip[] uiTutorialText;

    public AudioClip gameMusic;
    public AudioClip menuMusic;

    private AudioSource audioSource;
    private AudioSource musicAudioSource;
    private AudioSource uiButtonAudioSource;
    private AudioSource uiPopupAudioSource;
    private AudioSource uiMessageAudioSource;
    private AudioSource uiTutorialAudioSource;
    private bool isMusicPlaying;

    /// <summary>
    /// This map is static, so it is built once on the first PlaySFX call with an id and shared by
    /// every instance.
    /// </summary>
    private static Dictionary<string, int> soundMap;


    public void Awake()
    {
        // Each Awake overwrites Instance, so the most recently woken engine is the one callers
        // reach.
        Instance = this;

        // The existing component may be absent. PlaySFX then returns early whenever the caller
        // passes no source.
        audioSource = gameObject.GetComponent<AudioSource>();
        musicAudioSource = gameObject.AddComponent<AudioSource>();
        // They must not share the same audio source, since FX engine has
        // a 0.05s cooldown for playing sounds repeatedly
        uiButtonAudioSource = gameObject.AddComponent<AudioSource>();
        uiPopupAudioSource = gameObject.AddComponent<AudioSource>();
        uiMessageAudioSource = gameObject.AddComponent<AudioSource>();
        uiTutorialAudioSource = gameObject.AddComponent<AudioSource>();
    }
    
    public void PlayShootSFX(AudioSource audioSource, bool isMinion)
    {
        if (audioSource == null)
            return;
    }


    public void PlaySFX(AudioSource audioSource, string sfxId)
    {
        // With effects switched off, nothing is looked up or played.
        if (Context.Me.FXManager.IsSFXOn == false)
        {
            return;
        }

        AudioClip[] sfxClips = null;

        // A null id leaves sfxClips null, so the method returns below without playing anything.
        if (sfxId != null)
        {
            // NOTE: These might be called very frequently, so its a good idea to avoid doing anything that's too slow
            if (soundMap == null)
            {
                soundMap = new Dictionary<string, int>(20);

                // these are strings in-lined here because we don't really have to access them like that anywhere else,
                // and it clutters our lists of strings
                soundMap.Add("SpawnedBuilding", 0);
                soundMap.Add("SpawnedVillager", 1);
                soundMap.Add("SpawnedWarrior", 2);
                soundMap.Add("SpawnedWarriorFemale", 3);
                soundMap.Add("SpawnedEnemy", 4);
                soundMap.Add("HitWarriorFemale", 5);
                soundMap.Add("DeathScream", 6);
                soundMap.Add("DeathScreamWoman", 7);
                soundMap.Add("WarriorAbility", 8);
                soundMap.Add("ArcherArrowShot", 9);
                soundMap.Add("EmptySite", 10);
                soundMap.Add("MeleeSword", 11);
                soundMap.Add("MeleeSwordWhoosh", 12);
                soundMap.Add("Thud", 13);
                soundMap.Add("UIButtonClick", 14);
                soundMap.Add("UIPopup", 15);
                soundMap.Add("UIMessagePopup", 16);
                soundMap.Add("UITutorialText", 17);
                soundMap.Add("RockExplosion", 18);
                // Keys must match exactly, including this one's prefix.
                soundMap.Add("SFX|FootStep", 19);
            }

            int soundId;
            // Unknown ids leave sfxClips null and play nothing.
            if (soundMap.TryGetValue(sfxId, out soundId))
            {
                switch (soundId)
                {
                    case 0: sfxClips = spawnedBuilding; break;
                    case 1: sfxClips = spawnedVillager; break;
                    case 2: sfxClips = spawnedWarrior; break;
                    case 3: sfxClips = spawnedWarriorFemale; break;
                    case 4: sfxClips = spawnedEnemy; break;
                    case 5: sfxClips = hitWarriorFemale; break;
                    case 6: sfxClips = deathScreams; break;
                    case 7: sfxClips = deathScreamsWoman; break;
                    case 8: sfxClips = warriorAbility; break;
                    case 9: sfxClips = archerArrow; break;
                    case 10: sfxClips = emptySiteTapSounds; break;
                    case 11: sfxClips = meleeSwordSounds; break;
                    case 12: sfxClips = meleeSwordWhooshSounds; break;
                    case 13: sfxClips = thuds; break;

                    // The UI sounds replace the caller's source with their own dedicated source.
                    case 14:
                        sfxClips = uiButtonClick;
                        audioSource = uiButtonAudioSource;
                        break;
                    case 15:
                        sfxClips = uiPopup;
                        audioSource = uiPopupAudioSource;
                        break;
                    case 16:
                        sfxClips = uiMessagePopup;
                        audioSource = uiMessageAudioSource;
                        break;
                    case 17:
                        sfxClips = uiTutorialText;
                        audioSource = uiTutorialAudioSource;
                        break;

                    case 18: sfxClips = rockExplosions; break;
                    case 19: sfxClips = footSteps; break;
                }
            }
        }

        // Game sounds fall back to the object's own source when the caller passed null.
        if (audioSource == null)
        {
            audioSource = this.audioSource;

            if (audioSource == null)
            {
                return;
            }
        }

        // return if none matched or could not be found
        if (sfxClips == null)
            return;

        // Random.Range with ints excludes the upper bound. For example, with three thud clips the
        // index is 0, 1 or 2.
        audioSource.PlayOneShot(sfxClips[Random.Range(0, sfxClips.Length)]);
    }


    public void PlayMusic(bool play)
    {
        // Only play requests are blocked while music is off; a stop request still goes ahead, so
        // playing music can fade out.
        if (Context.Me.FXManager.IsMusicOn == false)
        {
            if (play)
            {
                return;
            }
        }

        if (musicAudioSource != null)
        {
            // Passing true completes any running fade first. A fade-in cut short by a stop jumps
            // to full volume before fading out.
            musicAudioSource.DOKill(true);

            if (play && !isMusicPlaying)
            {
                musicAudioSource.clip = menuMusic;
                musicAudioSource.Play();
                // Volume is zeroed right after Play, then raised to 1 over 2 seconds, so the track
                // starts silent.
                musicAudioSource.volume = 0f;
                musicAudioSource.DOFade(1f, 2f);
            }
            else if (!play && isMusicPlaying)
            {
                // Only the volume fades to zero; the source is not stopped.
                musicAudioSource.DOFade(0f, 2f);
            }

            // Recorded even when neither branch ran, so the flag always matches the last request.
            isMusicPlaying = play;
        }
    }
}
