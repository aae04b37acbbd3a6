/*
 * Relays game-wide notifications from one place. Components subscribe to its instance events,
 * usually in OnEnable, and any code raises an event through the matching static Trigger_ method,
 * which calls every subscriber synchronously in the order they subscribed. All triggers go through
 * the static Instance that Awake assigns, so this component must be awake before anything
 * subscribes or raises an event. Each event starts with an empty handler, so raising one that has
 * no subscribers does nothing instead of throwing.
 */
using System;
using UnityEngine;

namespace DropnUp
{
    public sealed class EventManager : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this, and whichever instance wakes last overwrites it. It is null before
        /// that, and every Trigger_ method dereferences it without a check.
        /// </summary>
        public static EventManager Instance;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The no-op initial handler keeps the delegate non-null even after every real subscriber
        /// has unsubscribed, which is why the Trigger_ methods can invoke it with no null check.
        /// </summary>
        public event Action OnGameStarted = delegate { };
        public event Action OnGameIntroEnded = delegate { };
        public event Action OnGameResumed = delegate { };
        public event Action OnGamePaused = delegate { };
        public event Action OnGameRestarted = delegate { };
        /// <summary>
        /// Arguments come in the order score, line reached, game duration. DynamicResolution
        /// recomputes the resolution when this fires, and RemoteConfigManager fetches the config
        /// again.
        /// </summary>
        public event Action<int, int, float> OnGameCompleted = delegate { };
        public event Action OnTutorialCompleted = delegate { };
        
        public event Action<GamePiece> OnPieceReleased = delegate { };
        public event Action<GamePiece, int[]> OnPieceLanded = delegate { };
        public event Action<GamePiece> OnPieceFell = delegate { };
        public event Action<RewindTracker> OnPieceRewinded = delegate { };
        
        public event Action OnRewindUsed = delegate { };
        
        /// <summary>
        /// The new score comes first and the previous score second.
        /// </summary>
        public event Action<int, int> OnScoreChanged = delegate { };
        public event Action OnLifeLost = delegate { };
        public event Action<int> OnPerfectLine = delegate { };
        public event Action OnExtraLife = delegate { };
        public event Action<string> OnAchievementCompleted = delegate { };
        public event Action<Rank> OnRankedUp = delegate { };
        
        public event Action<float> OnBoardMoved = delegate { };

        public event Action<bool> OnSocialAuthCompleted = delegate { };
        public event Action<AdType> OnAdShowing = delegate { };
        public event Action<AdType> OnAdClosed = delegate { };

        /// <summary>
        /// Invoking an event directly only compiles inside the declaring class, so outside code has
        /// to raise events through these methods. If a handler throws, the remaining handlers are
        /// skipped and the exception reaches the caller of the Trigger_ method.
        /// </summary>
        public static void Trigger_OnGameStarted()
        {
            Instance.OnGameStarted();
        }

        public static void Trigger_OnGameIntroEnded()
        {
            Instance.OnGameIntroEnded();
        }

        public static void Trigger_OnGameResumed()
        {
            Instance.OnGameResumed();
        }

        public static void Trigger_OnGamePaused()
        {
            Instance.OnGamePaused();
        }

        public static void Trigger_OnGameRestarted()
        {
            Instance.OnGameRestarted();
        }

        public static void Trigger_OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            Instance.OnGameCompleted(score, lineReached, gameDuration);
        }

        public static void Trigger_OnTutorialCompleted()
        {
            Instance.OnTutorialCompleted();
        }

        public static void Trigger_OnPieceReleased(GamePiece piece)
        {
            Instance.OnPieceReleased(piece);
        }

        public static void Trigger_OnPieceLanded(GamePiece piece, int[] lines)
        {
            Instance.OnPieceLanded(piece, lines);
        }

        public static void Trigger_OnPieceFell(GamePiece piece)
        {
            Instance.OnPieceFell(piece);
        }

        public static void Trigger_OnPieceRewinded(RewindTracker tracker)
        {
            Instance.OnPieceRewinded(tracker);
        }

        public static void Trigger_OnRewindUsed()
        {
            Instance.OnRewindUsed();
        }

        public static void Trigger_OnScoreChanged(int score, int previous)
        {
            Instance.OnScoreChanged(score, previous);
        }

        public static void Trigger_OnLifeLost()
        {
            Instance.OnLifeLost();
        }

        public static void Trigger_OnPerfectLine(int line)
        {
            Instance.OnPerfectLine(line);
        }

        public static void Trigger_OnExtraLife()
        {
            Instance.OnExtraLife();
        }

        public static void Trigger_OnAchievementCompleted(string name)
        {
            Instance.OnAchievementCompleted(name);
        }

        public static void Trigger_OnRankedUp(Rank newRank)
        {
            Instance.OnRankedUp(newRank);
        }

        public static void Trigger_OnBoardMoved(float changeY)
        {
            Instance.OnBoardMoved(changeY);
        }

        public static void Trigger_OnSocialAuthCompleted(bool success)
        {
            Instance.OnSocialAuthCompleted(success);
        }

        public static void Trigger_OnAdShowing(AdType adType)
        {
            Instance.OnAdShowing(adType);
        }

        public static void Trigger_OnAdClosed(AdType adType)
        {
            Instance.OnAdClosed(adType);
        }
    }
}
