/*
 * A looping story-mode song at priority 1.1 whose volume has to be requested on every update.
 * While in game, a SetVolume value set before Update eases baseVolume toward it; otherwise the
 * song fades out. Update clears SetVolume after each call. RequestFogghorn starts or queues the
 * song unless one is already playing or queued, or music is off.
 */
using RWCustom;

namespace ShroudedAssembly.Items;

public sealed class Fogghorn : Music.Song
{
    public float? SetVolume = null;
    public Fogghorn(Music.MusicPlayer musicPlayer) : base(musicPlayer, "fogghorn", Music.MusicPlayer.MusicContext.StoryMode)
    {
        priority = 1.1f;
        stopAtGate = true;
        Loop = true;
    }

    public override void Update()
    {
        base.Update();
        
        if (SetVolume.HasValue && (musicPlayer?.manager?.currentMainLoop?.ID == ProcessManager.ProcessID.Game))
        {
            // Eases toward the target with a lerp factor of 0.005 and a step of 0.0025 per update,
            // so volume changes are gradual.
            baseVolume = Custom.LerpAndTick(baseVolume, SetVolume.Value, 0.005f, 0.0025f);
        }
        else
        {
            FadeOut(80f);
        }

        // Because the value is cleared here, any update where no caller sets it again starts a
        // fade-out.
        SetVolume = null;
    }

    public static void RequestFogghorn(Music.MusicPlayer self)
    {
        if (self.song is not Fogghorn &&
            self.nextSong is not Fogghorn &&
            self.manager.rainWorld.setup.playMusic)
        {
            var fogghorn = new Fogghorn(self);

            // With nothing playing the song starts at once. Otherwise it waits as nextSong, with
            // playWhenReady false.
            if (self.song == null)
            {
                self.song = fogghorn;
                self.song.playWhenReady = true;
            }
            else
            {
                self.nextSong = fogghorn;
                self.nextSong.playWhenReady = false;
            }
        }
    }
}
