using UnityEngine;
using Xunit;

public class VoiceTests
{
    [Fact]
    public void LessonSpeaksOnChannelZeroForTheClipsLengthAndMusicLoopsUntilStopped()
    {
        Host.NewScene();
        var lesson = Host.Lesson<ARLogicBase>();
        lesson.PlayVoice(Host.Clip("hello", 2));
        Assert.Equal("hello", Host.Sound(0));
        // At 1.9 of the clip's 2 seconds channel 0 still plays; 0.2 more reaches 2.1, past its
        // end.
        Host.Run(1.9f);
        Assert.True(Host.Voice.IsPlaying(0));
        Host.Run(0.2f);
        Assert.False(Host.Voice.IsPlaying(0));

        EngineHost.Put("bg", Host.Clip("bg", 1));
        Host.Voice.Play("bg", 1, true);
        // Five seconds outlasts the 1-second clip, so channel 1 still holding it comes from the
        // loop flag.
        Host.Run(5);
        Assert.Equal("bg", Host.Sound(1));
        Host.Voice.Stop(1);
        Assert.Null(Host.Sound(1));
        Assert.Empty(Host.Errors);
    }
}
