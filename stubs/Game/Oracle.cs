// Stand-in for the game's oracles, their conversations, the music player and the HUD meters
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using UnityEngine;

/// <summary>
/// Carries only an ID in this stub; the game's Oracle is a physical object in a room.
/// </summary>
public class Oracle
{
    public class OracleID : ExtEnum<OracleID>
    {
        public OracleID(string value, bool register = false) : base(value, register) { }
        public static readonly OracleID SS = new OracleID("SS", true);
        public static readonly OracleID SL = new OracleID("SL", true);
    }
    public OracleID ID;
    public Oracle(OracleID id) { ID = id; }
}

public class Conversation
{
    public class ID : ExtEnum<ID>
    {
        public ID(string value, bool register = false) : base(value, register) { }
        public static readonly ID None = new ID("None", true);
        public static readonly ID Moon_Misc_Item = new ID("Moon_Misc_Item", true);
        public static readonly ID Moon_Pearl_Misc = new ID("Moon_Pearl_Misc", true);
    }

    public abstract class DialogueEvent
    {
        public Conversation owner;
        public int initialWait;
        protected DialogueEvent(Conversation owner, int initialWait) { this.owner = owner; this.initialWait = initialWait; }
    }

    public class TextEvent : DialogueEvent
    {
        public string text;
        public int textLinger;
        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) : base(owner, initialWait) { this.text = text; this.textLinger = textLinger; }
    }

    public ID id;
    public List<DialogueEvent> events = new List<DialogueEvent>();

    public Conversation(ID id) { this.id = id; }

    /// <summary>
    /// Returns the text unchanged; the game translates it into the current language.
    /// </summary>
    public string Translate(string s) => s;

    public static ID DataPearlToConversation(DataPearl.AbstractDataPearl.DataPearlType type) => HookEndpoint<On.Conversation.orig_DataPearlToConversation>.Chain(type);
    /// <summary>
    /// Every pearl type maps to Moon_Pearl_Misc in this stub; the game maps pearl types to their
    /// own conversations.
    /// </summary>
    private static ID orig_DataPearlToConversation(DataPearl.AbstractDataPearl.DataPearlType type) => ID.Moon_Pearl_Misc;
}

public class SLOracleBehaviorHasMark
{
    public class MiscItemType : ExtEnum<MiscItemType>
    {
        public MiscItemType(string value, bool register = false) : base(value, register) { }
        public static readonly MiscItemType NA = new MiscItemType("NA", true);
        public static readonly MiscItemType Rock = new MiscItemType("Rock", true);
        public static readonly MiscItemType Spear = new MiscItemType("Spear", true);
    }

    public class MoonConversation : Conversation
    {
        public SLOracleBehaviorHasMark myBehavior;
        public MiscItemType describeItem;

        public MoonConversation(ID id, SLOracleBehaviorHasMark myBehavior, MiscItemType describeItem) : base(id)
        {
            this.myBehavior = myBehavior; this.describeItem = describeItem;
            AddEvents();
        }

        public void PearlIntro() => events.Add(new TextEvent(this, 0, Translate("Hello again, little creature. Let me read this pearl."), 0));

        public void AddEvents() => HookEndpoint<On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents>.Chain(this);
        private void orig_AddEvents()
        {
            // Only a rock or an unreadable pearl gets lines here; the game writes text for many
            // more items and pearls.
            if (id == ID.Moon_Misc_Item && describeItem == MiscItemType.Rock) events.Add(new TextEvent(this, 10, Translate("It's a rock."), 0));
            else if (id == ID.Moon_Pearl_Misc) { PearlIntro(); events.Add(new TextEvent(this, 10, Translate("There is nothing written on it."), 0)); }
        }
    }

    public Oracle oracle;
    public PhysicalObject holdingObject;
    public MoonConversation currentConversation;

    public SLOracleBehaviorHasMark(Oracle oracle) { this.oracle = oracle; }

    public void GrabObject(PhysicalObject item) => HookEndpoint<On.SLOracleBehaviorHasMark.orig_GrabObject>.Chain(this, item);
    /// <summary>Takes the item and talks about it: a pearl is read, anything else described.</summary>
    private void orig_GrabObject(PhysicalObject item)
    {
        holdingObject = item;
        if (item is DataPearl pearl) currentConversation = new MoonConversation(Conversation.DataPearlToConversation(pearl.AbstractPearl.dataPearlType), this, MiscItemType.NA);
        else currentConversation = new MoonConversation(Conversation.ID.Moon_Misc_Item, this, TypeOfMiscItem(item));
    }

    public MiscItemType TypeOfMiscItem(PhysicalObject testItem) => HookEndpoint<On.SLOracleBehaviorHasMark.orig_TypeOfMiscItem>.Chain(this, testItem);
    private MiscItemType orig_TypeOfMiscItem(PhysicalObject testItem) =>
        testItem.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.Rock ? MiscItemType.Rock
        : testItem.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.Spear ? MiscItemType.Spear : MiscItemType.NA;
}

namespace Music
{
    public class MusicPlayer
    {
        public class MusicContext : ExtEnum<MusicContext>
        {
            public MusicContext(string value, bool register = false) : base(value, register) { }
            public static readonly MusicContext StoryMode = new MusicContext("StoryMode", true);
        }

        public ProcessManager manager;
        public Song song, nextSong;

        public MusicPlayer(ProcessManager manager) { this.manager = manager; manager.musicPlayer = this; }

        /// <summary>Plays the current song; a finished song makes way for the next one.</summary>
        public void Update()
        {
            if (song == null && nextSong != null) { song = nextSong; nextSong = null; song.playWhenReady = true; }
            song?.Update();
            if (song != null && song.FadingOut && song.volume <= 0f) song = null;
        }

        public void RainRequestStopSong() => HookEndpoint<On.Music.MusicPlayer.orig_RainRequestStopSong>.Chain(this);
        private void orig_RainRequestStopSong() { if (song != null && song.fadeOutTime < 0f) song.fadeOutTime = 400f; }
    }

    public class Song
    {
        public MusicPlayer musicPlayer;
        public string name;
        public MusicPlayer.MusicContext context;
        public float priority, baseVolume = 0.3f, volume, fadeOutTime = -1f;
        public bool stopAtGate, Loop, playWhenReady, FadingOut;

        public Song(MusicPlayer musicPlayer, string name, MusicPlayer.MusicContext context) { this.musicPlayer = musicPlayer; this.name = name; this.context = context; }

        public virtual void Update()
        {
            if (FadingOut) volume = Mathf.Max(0f, volume - 1f / Mathf.Max(1f, fadeOutTime));
            else if (playWhenReady) volume = baseVolume;
        }

        public void FadeOut(float speed)
        {
            if (!FadingOut) fadeOutTime = speed;
            FadingOut = true;
        }
    }
}

namespace HUD
{
    public class HudPart
    {
        public float fade = 1f, lastFade = 1f;
    }

    public class HUD
    {
        public HudPart foodMeter = new HudPart(), karmaMeter = new HudPart(), rainMeter = new HudPart();
        /// <summary>
        /// Empty in this stub; the game's HUD updates each of its parts.
        /// </summary>
        public void Update() { }
    }
}
