/*
 * Keeps a struct of game data in a JSON file under the persistent data path, named after the
 * GameObject. Enabling the component loads the file on top of the defaults from Initialize. With
 * autosave on, the data is written when the app pauses, loses focus or the component is destroyed.
 */
using System.IO;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Fennevo.Data
{
    public abstract class SerializableBehaviour<TData> : MonoBehaviour where TData : struct
    {
        [Tooltip("Whether the data should be automatically saved when the game goes to background")]
        public bool autosave = true;

        [FoldoutGroup("Editor")]
        [InfoBox("Runtime testing only.\n\nTo modify the actual default values use the Initialize() method.")]
        public TData data;

        public string Location
        {
            get
            {
                // Objects with the same name share one file; for example, an object named Player
                // uses Player.ins.
                return Application.persistentDataPath + "/" + name + ".ins";
            }
        }

        protected virtual void OnEnable()
        {
            Load();
        }

        protected virtual void OnApplicationPause(bool paused)
        {
            if (paused && autosave)
            {
                Save();
            }
        }

        protected virtual void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && autosave)
            {
                Save();
            }
        }

        protected virtual void OnDestroy()
        {
            if (autosave)
            {
                Save();
            }
        }

        [ContextMenu("Load")]
        public void Load()
        {
            // Initialize runs first, so a missing file or JSON that fails to parse leaves the
            // defaults in data; parse errors are swallowed.
            Initialize();
            if (File.Exists(Location))
            {
                string json = File.ReadAllText(Location);
                try
                {
                    data = JsonUtility.FromJson<TData>(json);
                }
                catch (System.Exception) { }
            }
        }

        [ContextMenu("Save")]
        public void Save()
        {
            // Each save replaces the whole file.
            File.WriteAllText(Location, JsonUtility.ToJson(data));
        }

        [ContextMenu("Reset")]
        public void Reset()
        {
            Initialize();
        }

        protected abstract void Initialize();
    }
}
