// Stand-in for the NAudio-based NAudioPlayer helper script: MP3 bytes become a clip whose length NAudio reads from the frames.
using UnityEngine;

public static class NAudioPlayer
{
    /// <summary>A clip from MP3 bytes, or null when they can't be read.</summary>
    public static AudioClip FromMp3Data(byte[] data) => AudioClip.FromBytes(data, "mp3");
}
