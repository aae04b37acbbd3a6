using Fennevo.Data;
using UnityEngine;

namespace DropnUp {
    /// <summary>
    /// The main player game data that is saved locally.
    /// </summary>
    public class Player : SerializableBehaviour<PlayerData> {

        #region Fields - Components

        /// <summary>
        /// A static reference to this <see cref="Player"/> singleton's instance.
        /// Can be accessed from anywhere at any time. E.g.:
        /// Player.Instance.data
        /// </summary>
        public static Player Instance;

        #endregion

        #region Methods

        /// <summary>
        /// Keeps a single instance; duplicates are destroyed so the data is neither loaded nor
        /// counted twice.
        /// </summary>
        private void Awake() {
            // Recreation protection.
            if (Instance == null) {
                Instance = this;
            } else if (Instance != this) {
                // Awake gives no early return here, so the rest of this object's startup still
                // runs for the duplicate until it is destroyed.
                Destroy(gameObject);
            }
        }

        private void Start() {
            data.sessionsPlayed++;
        }

        /// <summary>
        /// "new" hides the base OnEnable, so this loads explicitly, through Player's own Load and
        /// its post-load steps.
        /// </summary>
        protected new void OnEnable() {
            Load();
            EventManager.Instance.OnGameCompleted += OnGameCompleted;
            EventManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
        }

        private void OnDisable() {
            EventManager.Instance.OnGameCompleted -= OnGameCompleted;
            EventManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
        }

        private void OnAchievementCompleted(string name) {
            if (!data.HasPiece(name)) {
                data.obtainedPieces.Add(name);
            }
        }

        /// <summary>
        /// Initialization logic for when the <see cref="data"/> has to be created.
        /// </summary>
        protected override void Initialize() {
            data = new PlayerData(AgeGroup.Unknown);
        }

        public new void Load() {
            // Load.
            base.Load();

            // Do some post-load validation.
            data.selectedBackground = null; // Dynamically allocated with the day cycle.
            // Passes the saved value into ShowAds, whose equality check then returns straight
            // away, so the ads manager is not called from here.
            ShowAds(data.hasRemovedAds);
            EnableMusic(data.music);
        }

        private static void OnGameCompleted(int score, int lineReached, float gameDuration) {
            // A zero-length game is skipped so it does not count toward the stats.
            if (gameDuration == 0f) {
                return;
            }

            // Update game data.
            var data = Instance.data;
            data.score.OnNewValue(score);
            // score / 10 is integer division, so rounding changes nothing; e.g. 47 gives 4 points.
            data.premiumPoints += Mathf.RoundToInt(score / 10);
            data.linesReached.OnNewValue(lineReached);
            data.inGameTime.OnNewValue(gameDuration);
            // PlayerData is a struct, so the edited copy must be written back or the changes would
            // be lost.
            Instance.data = data;
        }

        public void ShowAds(bool show) {
            if (data.hasRemovedAds == show) {
                return;
            }

            data.hasRemovedAds = show;
            if (AdsManager.Instance != null) {
                if (show) {
                    AdsManager.Instance.InitializeAds();
                } else {
                    AdsManager.Instance.DestroyAds();
                }
            }
        }

        /// <summary>
        /// Gets or sets the highest score currently achieved in this game.
        /// </summary>
        public int Highscore {
            get {
                return data.score.best;
            }
            set {
                data.score.best = value;
            }
        }

        /// <summary>
        /// Gets or sets the score achieved the last time the player played.
        /// </summary>
        public int LastScore {
            get {
                return data.score.last;
            }
            set {
                data.score.last = value;
            }
        }

        public void ToggleMusic() {
            EnableMusic(!data.music);
        }
        
        public void EnableMusic(bool enable) {
            data.music = enable;
            Music.Mute = !enable;
        }

        public void SelectPiece(int index) {
            // Throws if the index is outside availablePieces.
            var piece = Theme.instance.availablePieces[index];
            data.selectedPiece = piece.name;
            Theme.instance.SelectPiece(piece);
        }

        public void SelectPiece(PieceProfile profile) {
            data.selectedPiece = profile.name;
            Theme.instance.SelectPiece(profile);
        }

        public void SelectBackground(BackgroundProfile profile) {
            data.selectedBackground = profile.name;
            Theme.instance.SelectBackground(profile);
        }
        
        #endregion
    }

}
