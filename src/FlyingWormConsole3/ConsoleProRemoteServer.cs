/*
 * On Awake, only logs that the remote console server is disabled in release builds; it opens no
 * connection.
 */
using System;
using UnityEngine;

using UnityEngine.SceneManagement;

namespace FlyingWormConsole3
{
    public class ConsoleProRemoteServer : MonoBehaviour
    {
        public int port = 51000;
        public bool useNATPunch = false;

        public void Awake()
        {
            Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
        }
    }
}
