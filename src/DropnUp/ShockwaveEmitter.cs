/*
 * Spawns rings of four shockwave objects, one on each side of a box of the given scale around this
 * object. Each frame it moves every wave outward along its side's axis while lengthening it, and
 * destroys the wave after duration seconds. Emit starts a coroutine that lays down amount rings
 * emissionRate seconds apart, adding every wave to activeWaves; Update is the only code that
 * advances them. Stop destroys all tracked waves, and Update calls it whenever the board is
 * missing, paused or over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fennevo;

namespace DropnUp
{
    public class ShockwaveEmitter : BaseBehaviour
    {
        public enum Position {    Top,   Center,   Bottom }
        /// <summary>
        /// A value type: Update copies each entry, changes the copy and writes it back into the
        /// list.
        /// </summary>
        public struct Shockwave
        {
            public GameObject      gameObject;
            public Vector3         speed;
            public float           age;

            public Shockwave (GameObject gameObject, Vector3 speed)
            {
                this.gameObject = gameObject;
                this.speed = speed;
                age = 0f;
            }
        }

        [Tooltip("The front-facing shockwave prefab to use")]
        public GameObject               shockwave;

        /// <summary>
        /// Chooses the face the ring sits on: Top and Bottom shift the spawn height by half the
        /// given scale's y, while Center leaves it unchanged.
        /// </summary>
        public Position                 position                = Position.Center;
        [Range (1, 5)]
        [Tooltip("The number of times to emit a shockwave when triggered")]
        public int                         shockwavesPerEmission = 1;
        [Range (0f, 1f)]
        [Tooltip("The interval between each shockwave emission. (Only applicable if more than 1 shockwave is set to be emitted each time)")]
        public float                    emissionRate            = .067f;

        [Range (1f, 6f)]
        public float                    speed                    = 3f;
        [Range (0f, 3f)]
        public float                    duration                = 1f;

        public float                    offset                    = 0f;

        private List<Shockwave>         activeWaves             = new List<Shockwave>();
        /// <summary>
        /// Each frame a wave's x scale grows by speed times deltaTime times this value. Opposite
        /// waves move apart at twice speed, so each wave's length grows at that same rate; speed 3
        /// adds 6 per second.
        /// </summary>
        private float                    scaleMagicNumber        = 2f;
        
        private void Update ()
        {
            // With nothing to move, the board is not checked.
            if (activeWaves.Count == 0) return;

            // A missing, paused or finished board clears every wave at once instead of letting
            // them finish.
            if (!Board.instance || Board.instance.isPaused || Board.instance.isGameOver)
            {
                Stop();

                return;
            }


            for (int i = 0; i < activeWaves.Count; ++i)
            {
                Shockwave _s = activeWaves[i];

                // If a tracked wave object has been destroyed elsewhere, this emitter's whole
                // GameObject is destroyed and the frame stops.
                if (!_s.gameObject)
                {
                    Destroy(this.gameObject);

                    return;
                }

                // increment shockwave position
                _s.gameObject.transform.position    += _s.speed * Time.deltaTime;
                _s.gameObject.transform.localScale  += new Vector3(speed * Time.deltaTime * scaleMagicNumber, 0, 0);
                _s.age                              += Time.deltaTime;

                // update shockwave tracking
                if (_s.age > duration)
                {
                    // Once older than duration, the wave is destroyed and removed; --i makes the
                    // loop revisit the index that the next entry shifted into.
                    Destroy(_s.gameObject);

                    activeWaves.RemoveAt(i); 
                    --i;
                }
                else
                {
                    // Position and scale live on the transform, but age lives in this copy, so
                    // without the write-back the age would never grow.
                    activeWaves[i] = _s;
                }
            }
        }
        public Coroutine Emit(Vector3 scale, int amount = -1)
        {
            // An amount of -1 means shockwavesPerEmission; 0 or any other negative count emits
            // nothing, because the loop never runs.
            return StartCoroutine(Emitter(scale, amount == -1 ? shockwavesPerEmission : amount));
        }
        IEnumerator Emitter (Vector3 scale, int amount)
        {
            // declare and initiate necessary variables
            Vector3                     startRotation = Quaternion.identity.eulerAngles;
            // Half extents of the box: a scale of (2, 1, 4) gives (1, 0.5, 2). With Top the ring
            // sits 0.5 above the object, and the side waves start 1 and 2 units from the center.
            Vector3                     half        = Vector3.Scale(scale, new Vector3(.5f, .5f, .5f));
            Vector3                        pos            = transform.position;
                                        if (position == Position.Top)
                                        {
                                            pos.y        += half.y;
                                        }
                                        else if (position == Position.Bottom)
                                        {
                                            pos.y        -= half.y;
                                        }
                                        // offset is added after the face choice, so it applies to
                                        // all three positions.
                                        pos.y += offset;
            
            // loop until amount = 0
            while (amount > 0)
            {
                // create and register one shockwave per side
                Vector3                rot            = startRotation;
                // The four waves go to the -z, +x, +z and -x faces, each turned another 90 degrees
                // about y, and each moves outward along its face's axis.
                GameObject            shock1        = Instantiate(shockwave, new Vector3(pos.x, pos.y, pos.z - half.z), Quaternion.Euler(rot));
                activeWaves.Add(new Shockwave(shock1, new Vector3(0, 0, -speed)));

                rot.y                += 90;
                GameObject            shock2        = Instantiate(shockwave, new Vector3(pos.x + half.x, pos.y, pos.z), Quaternion.Euler(rot));
                activeWaves.Add(new Shockwave(shock2, new Vector3(speed, 0, 0)));

                rot.y                += 90;
                GameObject            shock3        = Instantiate(shockwave, new Vector3(pos.x, pos.y, pos.z + half.z), Quaternion.Euler(rot));
                activeWaves.Add(new Shockwave(shock3, new Vector3(0, 0, speed)));

                rot.y                += 90;
                GameObject            shock4        = Instantiate(shockwave, new Vector3(pos.x - half.x, pos.y, pos.z), Quaternion.Euler(rot));
                activeWaves.Add(new Shockwave(shock4, new Vector3(-speed, 0, 0)));

                
                // attribute the correct scale to each shockwave x_x
                Vector3                zSize        = shock1.transform.localScale;
                        // Waves on the z faces span the box's x size and waves on the x faces span
                        // its z size; the other scale components come from the prefab.
                        zSize.x                        = scale.x;

                Vector3                xSize        = shock4.transform.localScale;
                        xSize.x                        = scale.z;

                shock1.transform.localScale        = zSize;
                shock3.transform.localScale        = zSize;
                shock4.transform.localScale        = xSize;
                shock2.transform.localScale        = xSize;


                // wait for emmision rate :)
                yield return new WaitForSeconds(emissionRate);

                // amount nerf
                amount--;
            }
        }
        public void Stop ()
        {
            // Destroys every tracked wave and replaces the list; an emission coroutine that is
            // still running keeps adding rings afterwards.
            foreach (Shockwave _s in activeWaves)
            {
                Destroy(_s.gameObject);
            }

            activeWaves = new List<Shockwave>();
        }
    }
}
