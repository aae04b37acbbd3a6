/*
 * Tracks the player's achievement progress from gameplay events and shows a timed popup when one
 * completes. The single scene instance registers itself in Awake and subscribes to game, piece and
 * sign-in events while enabled. It turns most of these events into progress changes on the
 * Achievements object held in the player's data. Per-game counters and the Night-theme timer are
 * reset on restart, on game completion and on quit, and the data is saved on quit. After a
 * successful sign-in, achievements the game service reports as completed are merged into local
 * data.
 */
using System;
using Fennevo;
using MEC;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Debug = UnityEngine.Debug;

namespace DropnUp
{
    public sealed class AchievementsManager : MonoBehaviour
    {
        [FoldoutGroup("Unlocked UI")]
        [LabelText("UI"), Tooltip("The game object to show when an achievement is unlocked"), Required]
        public GameObject unlockedUI;
        [FoldoutGroup("Unlocked UI"), LabelText("Title"), Required]
        public Text unlockedTitleUI;
        [FoldoutGroup("Unlocked UI"), LabelText("Icon"), Required]
        public MeshRenderer unlockedIcon;
        [FoldoutGroup("Unlocked UI"), LabelText("Duration"), Range(0, 6)]
        public float unlockedUIDuration = 3;

        #region INSTANCE
        public static AchievementsManager Instance { get; private set; }
        /// <summary>
        /// True only while the singleton exists and its popup object is active in the hierarchy, so
        /// it is false before Awake and after a hide.
        /// </summary>
        public static bool IsShowingUnlockedUI => Instance != null && Instance.unlockedUI != null
            && Instance.unlockedUI.activeInHierarchy;
        #endregion

        /// <summary>
        /// Handle of the per-second Night-theme counter, which ResetCounters kills so the counter
        /// stops at the end of each game.
        /// </summary>
        private CoroutineHandle enlightenedHandle;
        private CoroutineHandle fastFuriousHandle;
        /// <summary>
        /// Handle of the pending delayed hide, kept so a later unlock can cancel it.
        /// </summary>
        private CoroutineHandle unlockedHideHandle;

        /// <summary>
        /// Null when there is no Player instance; the handlers below read it directly, so they
        /// assume a player exists.
        /// </summary>
        public Achievements Achievements => Player.Instance?.data.achievements;

        #region MONOBEHAVIOUR FUNCTIONS
        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Each subscription is removed one-for-one in OnDisable, so a disabled manager receives no
        /// events; both methods assume EventManager.Instance is already set.
        /// </summary>
        private void OnEnable()
        {
            EventManager.Instance.OnGamePaused += OnGamePaused;
            EventManager.Instance.OnGameRestarted += OnGameRestarted;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnPieceLanded += OnPieceLanded;
            EventManager.Instance.OnPieceRewinded += OnPieceRewinded;
            EventManager.Instance.OnPerfectLine += OnPerfectLine;
            EventManager.Instance.OnAchievementCompleted += ShowAchievementUnlocked;
            EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
        }

        private void OnDisable()
        {
            EventManager.Instance.OnGamePaused -= OnGamePaused;
            EventManager.Instance.OnGameRestarted -= OnGameRestarted;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnPieceLanded -= OnPieceLanded;
            EventManager.Instance.OnPieceRewinded -= OnPieceRewinded;
            EventManager.Instance.OnPerfectLine -= OnPerfectLine;
            EventManager.Instance.OnAchievementCompleted -= ShowAchievementUnlocked;
            EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
        }

        /// <summary>
        /// Zeroes the per-game counters before saving, so the save holds survivor and fastFurious
        /// at zero.
        /// </summary>
        private void OnApplicationQuit()
        {
            ResetCounters();
            Player.Instance.Save();
        }
        #endregion

        private void OnGamePaused()
        {
            HideAchievementUnlocked();
        }

        private void OnGameRestarted()
        {
            ResetCounters();
        }

        /// <summary>
        /// Only games scoring 50 or more count toward the daily streak. Example: with the last
        /// change on Monday, a qualifying game on Tuesday adds 1 and one on Thursday restarts at 1.
        /// One played on Monday itself leaves the streak unchanged, because neither branch matches.
        /// </summary>
        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            if (score >= 50)
            {
                DateTime dateTime = DateTime.Now;

                // Restart the streak if the last progress was made before yesterday
                dateTime = dateTime.AddDays(-1);
                // Compares calendar dates only, so a game finished any time the day before
                // yesterday or earlier restarts the streak at 1; a streak not yet started starts
                // with the first qualifying game, even on the day the player was created.
                if (dateTime.Date > Achievements.persistent.lastTimeChanged.Date || Achievements.persistent.progress == 0)
                {
                    Achievements.persistent.SetProgress(1);
                }
                else
                {
                    dateTime = DateTime.Now;
                    // Continue the streak if the last progress was made yesterday
                    dateTime = dateTime.AddDays(-1);
                    if (dateTime.Date == Achievements.persistent.lastTimeChanged.Date)
                    {
                        Achievements.persistent.ChangeProgress(1);
                    }
                }
            }

            ResetCounters();
        }

        /// <summary>
        /// Score achievements read Board.instance.Score one frame later through RunOnNextFrame, not
        /// at the moment of the landing event.
        /// </summary>
        private void OnPieceLanded(GamePiece piece, int[] lines)
        {
            System.RunOnNextFrame(() =>
            {
                Achievements.warmingUp.SetProgress(Board.instance.Score);
                Achievements.topScorer.SetProgress(Board.instance.Score);
                Achievements.master.SetProgress(Board.instance.Score);
            });

            // Counts pieces landed while the extra life is active; ResetCounters zeroes this count
            // for each new game.
            if (Board.instance.isExtraLife)
            {
                Achievements.survivor.ChangeProgress(1);
            }
            // The last entry of lines is taken as the height reached; an empty array leaves
            // skyscraper progress unchanged.
            if (lines.Length > 0)
            {
                Achievements.skyscraperEnthusiast.SetProgress(lines[lines.Length - 1]);
            }
            // The Night counter starts only on the game's first launched piece, and CancelWith
            // ends it if this object goes away.
            if (PieceLauncher.instance.PiecesLaunched == 1)
            {
                if (Theme.Background.name.Equals("Night"))
                {
                    enlightenedHandle = Timing.RunCoroutine(_EnlightenedCounter().CancelWith(gameObject));
                }
            }

            // Works as a sliding window: each landing adds 1 and takes it back 60 seconds later,
            // so the value is the number of pieces landed in the last minute.
            Achievements.fastFurious.ChangeProgress(1);
            // The delayed call ends with this game's board, so after ResetCounters zeroes the
            // counter it cannot subtract the next game's pieces.
            Timing.CallDelayed(60, () => Achievements.fastFurious.ChangeProgress(-1), Board.instance.gameObject);
        }

        private void OnPieceRewinded(RewindTracker piece)
        {
            Achievements.timeWizard.ChangeProgress(1);
        }

        private void OnPerfectLine(int line)
        {
            Achievements.architect.ChangeProgress(1);
        }

        #region PUBLIC FUNCTIONS
        /// <summary>
        /// Returns without showing anything when the theme has no piece for the name. The title key
        /// drops every "&amp; ", so "A &amp; B" looks up "Achievement/Title/A B".
        /// </summary>
        public void ShowAchievementUnlocked(string name)
        {
            if (Theme.instance.GetPiece(name) == null)
            {
                return;
            }

            unlockedUI.SetActive(true);
            if (InGameMenu.Instance)
            {
                InGameMenu.Instance.gameplayMessageShadow.gameObject.SetActive(true);
            }
            Fennevo.Audio.SFX.OnAchievementUnlocked();
            unlockedTitleUI.text = I2.Loc.LocalizationManager
                .GetTranslation($"Achievement/Title/{name.Replace("& ", string.Empty)}");
            unlockedIcon.material = Theme.instance.GetPiece(name).PreviewMaterial;
            unlockedIcon.material.EnableKeyword("_DYNAMICREFLECTION_ON");

            // A later unlock replaces the pending hide, so its popup shows for the full duration.
            Timing.KillCoroutines(unlockedHideHandle);
            unlockedHideHandle = Timing.CallDelayed(unlockedUIDuration, () => HideAchievementUnlocked());
        }

        /// <summary>
        /// Called on pause and by the delayed hide in ShowAchievementUnlocked; the shadow is
        /// toggled only when an in-game menu exists.
        /// </summary>
        public void HideAchievementUnlocked()
        {
            unlockedUI.SetActive(false);
            if (InGameMenu.Instance)
            {
                InGameMenu.Instance.gameplayMessageShadow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ignores failed sign-ins. On success, each completed achievement from the service is
        /// marked through CompleteFromSync on its local match, unmatched identifiers are skipped,
        /// and the player is saved. A returned error or a missing player ends the call without
        /// saving.
        /// </summary>
        public void OnSocialAuthCompleted(bool success)
        {
            if (success == false)
                return;

            GameServicesManager.Instance.GetCompletedAchievements((achievements, error) =>
            {
                if (error != null || Player.Instance == null)
                    return;

                foreach (VoxelBusters.NativePlugins.Achievement achievement in achievements)
                {
                    Debug.Log($"Marking \"{achievement.GlobalIdentifier}\" as completed." +
                        $" Found? <{Achievements != null},{Achievements != null && Achievements.Get(achievement.GlobalIdentifier) != null}>");
                    DropnUp.Achievement playerAchievement = Achievements.Get(achievement.GlobalIdentifier);
                    if (playerAchievement != null)
                        playerAchievement.CompleteFromSync();
                }
                Player.Instance.Save();
            });
        }
        #endregion

        #region PRIVATE FUNCTIONS
        /// <summary>
        /// Clears only counters that belong to one game and stops the Night counter; enlightened
        /// progress itself is kept.
        /// </summary>
        private void ResetCounters()
        {
            Achievements.survivor.SetProgress(0);
            Achievements.fastFurious.SetProgress(0);

            Timing.KillCoroutines(enlightenedHandle);
        }
        #endregion

        #region COROUTINES
        /// <summary>
        /// Adds 1 each second until enlightened completes, and shows a countdown while ProgressLeft
        /// lies between 1 and 5 as judged by Maths.IsBetween.
        /// </summary>
        private IEnumerator<float> _EnlightenedCounter()
        {
            while (Achievements.enlightened.isCompleted == false)
            {
                Achievements.enlightened.ChangeProgress(1);
                if (Maths.IsBetween(Achievements.enlightened.ProgressLeft, 1, 5))
                {
                    InGameMenu.ShowTextAt($"{Achievements.enlightened.ProgressLeft}", Board.instance.CenteredMessagePosition,
                        36, true, 0.75f, 0, 1.33f);
                }
                yield return Timing.WaitForSeconds(1);
            }
        }
        #endregion
    }
}
