/*
 * Records the recent path of one game piece so the rewind power-up can play it backwards.
 * LateUpdate stores the position, rotation and board descent of a moving piece that is not fixed,
 * in the launcher or fallen. Launches, perfect lines on the piece's line, extra lives and game end
 * clear the record and capture the piece's state. RewindAllMoves replays moves newest first, one
 * per frame, with the collider off and the piece kinematic, and OnAllPiecesRewinded restores the
 * captured state. A static counter totals the moves held by all trackers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Fennevo;
using MEC;

namespace DropnUp
{
    public class RewindTracker : MonoBehaviour
    {
        #region Logic

        [Sirenix.OdinInspector.Required]
        public GamePiece piece;

        [Sirenix.OdinInspector.ShowInInspector]
        private List<Move> moves;

        /// <summary>
        /// Shared by all trackers. It rises with each stored move and falls when moves are removed
        /// or cleared, or when a tracker is destroyed.
        /// </summary>
        public static int movesTracked;
        public bool IsRewinding { get; private set; }
        public bool IsRewindable => gameObject != null && !piece.hasSpecialFeatures;
        /// <summary>
        /// At least two stored moves are needed before a rewind runs.
        /// </summary>
        public bool HasMovesToRewind => gameObject != null && moves.Count > 1;
        /// <summary>
        /// Matches the launching piece by name.
        /// </summary>
        public bool IsTrackingLaunchingPiece => RewindPowerup.Instance.LaunchingPiece != null && piece.name.Equals(RewindPowerup.Instance.LaunchingPiece.name);

        private bool skipFrame;
        private int skippedFramesSinceLastTrack;
        /// <summary>
        /// Captured by Reset and written back to the piece by OnAllPiecesRewinded.
        /// </summary>
        private float initialTimeLoose;
        private GamePiece.State initialPieceState;
        private bool initialLoosePiecesOnCollision;
        private bool initialKinematicState;
        public GamePiece.State TargetState => initialPieceState;

        private void Start()
        {
            moves = new List<Move>();
        }

        private void LateUpdate()
        {
            if (piece.IsFixed || piece.IsInLauncher || IsRewinding || !IsRewindable || Board.instance.isPaused)
            {
                return;
            }
            // After a track, the next frame is skipped; while the piece is launching, a second
            // frame is skipped too. A piece that is not launching is therefore sampled every
            // second frame, and a launching piece every third frame.
            if (skipFrame)
            {
                ++skippedFramesSinceLastTrack;

                skipFrame = piece.IsLaunching && skippedFramesSinceLastTrack < 2;
            }
            else
            {
                if (piece.isMoving && !piece.HasFell)
                {
                    // While a piece is launching, only the tracker of the launching piece records.
                    if (!piece.IsLaunching || IsTrackingLaunchingPiece)
                    {
                        TrackCurrent();
                        skipFrame = true;
                        skippedFramesSinceLastTrack = 0;
                    }
                }
            }
        }
        #endregion

        #region Event Handling
        private void OnEnable()
        {
            // Start doubles as the game-start handler and gives the tracker a new empty list.
            EventManager.Instance.OnGameStarted += Start;
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnPerfectLine += OnPerfectLine;
            EventManager.Instance.OnExtraLife += OnExtraLife;
            PieceLauncher.onReleaseStart += OnReleaseStart;
        }

        private void OnDisable()
        {
            EventManager.Instance.OnGameStarted -= Start;
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnPerfectLine -= OnPerfectLine;
            EventManager.Instance.OnExtraLife -= OnExtraLife;
            PieceLauncher.onReleaseStart -= OnReleaseStart;
        }

        private void OnDestroy()
        {
            if (moves != null)
            {
                movesTracked -= moves.Count;
            }
        }

        private void OnReleaseStart()
        {
            // A new launch clears the record. A piece that has already collided and has not fallen
            // stores its current pose as the first move.
            Reset();
            if (piece.HasCollided && !piece.HasFell)
                TrackCurrent();
        }

        private void OnPerfectLine(int line)
        {
            if (piece != null && piece.IsAtLine(line))
            {
                Reset();
            }
        }

        private void OnExtraLife()
        {
            Reset();
        }

        private void OnGameCompleted(int score, int lineReached, float gameDuration)
        {
            Reset();
        }
        #endregion

        #region Exposed Methods
        public void TrackCurrent()
        {
            // Launching pieces store -1 instead of a descent count, so their positions are never
            // shifted.
            moves.Add(new Move(piece.transform.position, piece.transform.rotation, piece.IsLaunching ? -1 : Board.instance.LinesDescended));
            ++movesTracked;
        }

        private void Reset()
        {
            if (moves != null)
            {
                movesTracked -= moves.Count;
                moves.Clear();
            }

            skipFrame = false;
            skippedFramesSinceLastTrack = 0;
            IsRewinding = false;
            initialPieceState = piece.state;
            initialTimeLoose = piece.timeLoose;
            initialLoosePiecesOnCollision = piece.loosePiecesOnCollision;
            initialKinematicState = piece.IsKinematic;
        }

        public void RewindAllMoves(Action<float> onProgressUpdate, Action onCompleted)
        {
            if (IsRewindable && HasMovesToRewind)
            {
                Timing.RunCoroutine(_RewindAllMoves(onProgressUpdate, onCompleted));
            }
            else
            {
                onCompleted();
            }
        }

        private IEnumerator<float> _RewindAllMoves(Action<float> onProgressUpdate, Action onCompleted)
        {
            IsRewinding = true;
            piece.enabled = true;
            piece.Collider.enabled = false;
            piece.IsKinematic = true;
            int movesRewinded = 0;
            
            // The total is taken before the loop so progress counts up: 4 moves report 0.25, 0.5,
            // 0.75 and 1.
            int totalMoves = moves.Count;

            // Stops when the tracker is destroyed, the moves run out or the game ends.
            while (this != null && RewindLastMove() && !Board.instance.isGameOver)
            {
                onProgressUpdate(1f * ++movesRewinded / totalMoves);
                yield return 0;
            }
            
            // The rewind event depends on the number of moves recorded, even if the loop stopped
            // early.
            if (totalMoves >= RewindPowerup.Instance.minRelevantMoves)
            {
                EventManager.Trigger_OnPieceRewinded(this);
            }

            onCompleted();
        }
        private bool RewindLastMove()
        {
            if ( moves.Count == 0)
            {
                return false;
            }

            // Takes the newest move first, shifted for any board descent since it was recorded.
            piece.transform.position = moves[moves.Count-1].RecalculatePosition();
            piece.transform.rotation = moves[moves.Count-1].rotation;
            moves.RemoveAt(moves.Count-1);
            --movesTracked;
            return true;
        }

        public void OnAllPiecesRewinded()
        {
            // Only trackers that took part in a rewind restore their piece.
            if (!IsRewinding)
                return;

            piece.OnRewinded(initialPieceState);
            Timing.KillCoroutines(piece.dynamicCollisionsHandle);

            piece.loosePiecesOnCollision = initialLoosePiecesOnCollision;
            piece.state = initialPieceState;
            piece.timeLoose = initialTimeLoose;
            piece.IsKinematic = initialKinematicState;
            piece.Collider.enabled = true;

            Reset();
        }
        #endregion

        #region Move
        public struct Move
        {
            public Vector3 position;
            public Quaternion rotation;
            public int linesDescended;

            public Move(Vector3 position, Quaternion rotation, int linesDescended)
            {
                this.position = position;
                this.rotation = rotation;
                this.linesDescended = linesDescended;
            }

            /// <summary>
            /// Shifts y down by LineHeight for each line the board has descended since recording,
            /// then stores the new count. Example: LineHeight 1.5, recorded at 3 lines and the
            /// board now at 5 lower y by 3.
            /// </summary>
            public Vector3 RecalculatePosition()
            {
                if (linesDescended >= 0 && Board.instance.LinesDescended != linesDescended)
                {
                    position = new Vector3(position.x, position.y - Board.instance.LineHeight * (Board.instance.LinesDescended - linesDescended), position.z);
                    linesDescended = Board.instance.LinesDescended;
                }
                return position;
            }

        }
        #endregion
    }
}
