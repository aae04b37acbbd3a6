/*
 * Builds the opening tower for a game from a prefab and reveals its pieces one at a time. Create
 * picks a random prefab from towers once the player has finished the tutorial, or tutorialTower
 * before that, and instantiates it under the board. It then prepares every child GamePiece as a
 * fixed or loose physics piece with a palette material and hides its renderer. The _ShowPieces
 * coroutine turns the renderers back on in child order, stopping early if the board stops running.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp
{
    [TypeInfoBox("Pre-builds the game tower, adding a few pieces at start.")]
    public class TowerPreBuilder : MonoBehaviour
    {
        public GameObject tower { get; private set; }

        [Tooltip("The interval of time between each piece reveal.")]
        [Range(0, 1)] public float speed = 0.1f;

        [Tooltip("The amount of time to wait from the start of the game to start building the tower.")]
        [Range(0, 1)] public float startDelay = 0.25f;

        [AssetsOnly]
        [Tooltip("The list of possible pre-built towers to randomly choose every game.")]
        public GameObject[] towers = new GameObject[0];

        [AssetsOnly]
        [Required]
        [Tooltip("The tower to pre-build while the player has not completed the tutorial.")]
        public GameObject tutorialTower;

        int towerID;

        public void Create()
        {
            if (Player.Instance.data.hasCompletedTutorial)
            {
                // Random.Range with int arguments excludes the upper bound, so every index of
                // towers can be picked; towers needs at least one prefab here.
                towerID = Random.Range(0, towers.Length);
                tower = Instantiate(towers[towerID], Board.instance.gameObject.transform);
            }
            else
                tower = Instantiate(tutorialTower, Board.instance.gameObject.transform);

            GamePiece[] pieces = tower.GetComponentsInChildren<GamePiece>();

            for (int i = 0; i < pieces.Length; i++)
            {
                GamePiece piece = pieces[i];
                piece.Initialize();
                piece.state = GamePiece.State.Loose;
                // RelativeScale is the scale in units of baseSize: localScale 2 with baseSize 1
                // gives 2, which selects lighting texture index 1 on the next line.
                piece.RelativeScale = Vector3.Scale(piece.transform.localScale, new Vector3(1.0f / piece.baseSize, 1.0f / piece.baseSize, 1.0f / piece.baseSize));
                piece.SetLightingTexture(GamePieceSettings.Instance.lightingTextures[(int)piece.RelativeScale.x - 1]);

                if (piece.isPreBuiltStatic)
                    piece.Fix(true);
                else
                {
                    piece.IsKinematic = false;
                    piece.timeLoose = 0;
                }

                piece.hasSpecialFeatures = false;
                piece.CalculateLines();

                // Cycles through the palette by piece index; with 4 materials i = 0..3 map to 0..3
                // and i = 4 wraps to 0.
                int paletteID = (int)Mathf.Repeat(i, Theme.Piece.materials.Length);
                piece.Renderer.material = Theme.Piece.materials[paletteID];
                piece.Renderer.enabled = false;
            }

            // Pushes the transform changes made above to the physics engine before the loose
            // pieces are simulated.
            Physics.SyncTransforms();
            Timing.RunCoroutine(_ShowPieces(pieces));
        }

        IEnumerator<float> _ShowPieces(GamePiece[] pieces)
        {
            yield return Timing.WaitForSeconds(startDelay);

            // With startDelay 0.25 and speed 0.1, five pieces appear at 0.25, 0.35, 0.45, 0.55 and
            // 0.65 seconds.
            for (int i = 0; i < pieces.Length; i++)
            {
                if (!Board.IsRunning)
                    break;

                pieces[i].Renderer.enabled = true;
                yield return Timing.WaitForSeconds(speed);
            }
        }
    }
}
