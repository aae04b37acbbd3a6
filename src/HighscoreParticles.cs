/*
 * Gives this SkyParticles a static access point; the last to wake wins.
 */
using UnityEngine;

public class HighscoreParticles : SkyParticles
{
    public static HighscoreParticles Instance;

    private void Awake()
    {
        Instance = this;
    }
}
