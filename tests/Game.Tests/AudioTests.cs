/*
 * Plays the footstep, fade and one-shot audio components frame by frame through EngineHost, using
 * short mono clips built by Clip. StepsAfter sets the vertical axis, moves the controller only
 * when that axis is non-zero, steps 60 frames per simulated second, and returns the clips that are
 * still sounding at the end. Player builds the character with its two step clips and runs one
 * frame, so the component has started before any walking is simulated.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests : Scene
{
    /// <summary>
    /// The sample count is seconds times 44100 at 44100 Hz with one channel, so 0.2 s gives 8820
    /// samples and plays for 0.2 s.
    /// </summary>
    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false); }

    // Walks (or runs) for the given seconds and returns the footstep clips playing then.
    static string[] StepsAfter(PlayerFootStepSoundManager steps, float seconds, float vertical)
    {
        var controller = steps.GetComponent<CharacterController>();
        Input.SetAxis("Vertical", vertical);
        // Each pass is one 1/60 s frame, so 0.75 s is about 45 frames; a zero axis also leaves the
        // controller standing still.
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            if (vertical != 0f) controller.Move(Vector3.forward * 0.05f);
            EngineHost.Frame();
        }
        return steps.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
    }

    PlayerFootStepSoundManager Player()
    {
        var steps = Make<CharacterController>("Player").gameObject.AddComponent<PlayerFootStepSoundManager>();
        steps.m_footStepClips = new[] { Clip("step1", 0.2f), Clip("step2", 0.2f) };
        EngineHost.Frame();
        return steps;
    }

    [Fact]
    public void FootstepsPlayEachWalkPeriodWhileMoving()
    {
        PlayerFootStepSoundManager steps = Player();
        // A step clip lasts 0.2 s, so nothing sounding at 0.75 s but one sounding 0.1 s later puts
        // a walking step just after 0.65 s; three seconds standing must end silent.
        Assert.Empty(StepsAfter(steps, 0.75f, 1f));
        Assert.Single(StepsAfter(steps, 0.1f, 1f));
        Assert.Empty(StepsAfter(steps, 3f, 0f));
    }

    [Fact]
    public void FootstepsComeFasterWhenRunning()
    {
        PlayerFootStepSoundManager steps = Player();
        Input.SetButton("Sprint", true);
        // With Sprint held the same check passes at 0.45 s, so running steps are expected well
        // before walking ones.
        Assert.Empty(StepsAfter(steps, 0.45f, 1f));
        Assert.Single(StepsAfter(steps, 0.1f, 1f));
    }

    [Fact]
    public void FadeInRaisesVolumeFadeOutStopsAndPitchGlides()
    {
        var source = Make<AudioSource>("Engine");
        source.clip = Clip("engine", 5f);
        source.loop = true;
        source.volume = 0.8f;
        source.pitch = 0.9f;
        var fade = source.gameObject.AddComponent<FadeInOut>();
        Frames(5);
        // The component is expected to zero the volume within a few frames but leave the pitch at
        // its starting 0.9.
        Assert.Equal(new[] { 0f, 0.9f }, new[] { source.volume, source.pitch });

        fade.FadeSoundIn();
        fade.SetModifiedPitch(0.2f);
        Frames(30);
        Assert.True(source.isPlaying && source.volume >= 0.8f);
        // 0.9 plus the 0.2 set above gives 1.1, so the modified pitch is an offset on the starting
        // pitch, reached within 30 frames.
        Assert.Equal(1.1f, source.pitch, 4);

        fade.FadeSoundOut();
        Frames(30);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void ModAudioSourceRandomisesAndRemovesAOneShotAfterItsClip()
    {
        GameObject prefab = EngineHost.Prefab("Shot", go =>
        {
            go.AddComponent<AudioSource>().clip = Clip("shot", 1f);
            var mod = go.AddComponent<ModAudioSource>();
            mod.m_volume = 0.5f; mod.m_volumeRandom = 0.1f; mod.m_pitch = 1f; mod.m_pitchRandom = 0.2f;
        });
        var shot = (GameObject)Object.Instantiate(prefab);
        AudioSource audio = shot.audio;
        // Volume 0.5 ± 0.1 and pitch 1 ± 0.2 give these ranges.
        Assert.InRange(audio.volume, 0.4f, 0.6f);
        Assert.InRange(audio.pitch, 0.8f, 1.2f);
        // 50 frames is about 0.83 s and 70 frames about 1.17 s, which bracket the 1 s clip; a
        // destroyed object converts to false.
        Frames(50);
        Assert.True(shot);
        Frames(20);
        Assert.False(shot);

        // The loop flag is set on the prefab before instantiating, and the looping copy must still
        // exist after 2 s.
        prefab.audio.loop = true;
        var looped = (GameObject)Object.Instantiate(prefab);
        Frames(120);
        Assert.True(looped);
    }
}
