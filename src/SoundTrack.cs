/*
 * Declares callback signatures for destroying, processing and completing a sound, each of which is
 * passed the track.
 */
using UnityEngine;

public delegate void DestroySound(SoundTrack track, bool atEndOfSound, float time_offset);
public delegate void ProcessingSound(SoundTrack track);
public delegate void CompleteSound(SoundTrack track, float time_offset);
