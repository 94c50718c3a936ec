/*
 * Plays sound effects and looping background music on Android. load fills two asset tables from
 * the packaged Content/Sounds and Content/Music folders. playSnd turns a logical name into an
 * asset name through variant and getSoundFile, then plays, restarts, skips or queues a reusable
 * instance for that name, and playQueue starts whatever was queued. Music keeps a target volume
 * and a current volume: setBGMVol, shiftVolPercentage, resetMusicVol, musicFadeOut and muteBGM
 * change them, and each updateVolumes call moves the current volume toward the target and writes
 * it to the music instances. triggerBGM starts a track by ID, and stopBGM, pauseBGM and resumeBGM
 * act on it afterwards.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EverCrawl
{
    public class SoundPlayer
    {
        /// <summary>
        /// Effective sound-effect volume multiplied into every playSnd call: 0 while muted,
        /// otherwise sfxVal.
        /// </summary>
        float sfxVol;
        /// <summary>
        /// Chosen sound-effect level, kept through a mute so that unmuting restores it.
        /// </summary>
        float sfxVal;
        bool muteSnd;
        /// <summary>
        /// Target music volume; bgmVol is the volume currently written to music instances, and
        /// updateVolumes moves it toward this value.
        /// </summary>
        float bgmVal;
        float bgmVol;
        bool muteMusic;
        /// <summary>
        /// Amount taken off bgmVal by a duck, or the level saved by musicFadeOut; resetMusicVol and
        /// the end of a fade add it back. Zero means no shift is pending.
        /// </summary>
        float musicShiftValue;
        /// <summary>
        /// Volume change per updateVolumes call; 0 when no shift is under way.
        /// </summary>
        float musicShiftSpeed;

        /// <summary>
        /// Sound effects keyed by asset name as loaded, which are the names getSoundFile returns.
        /// </summary>
        Dictionary<string, SoundEffect> sounds;
        /// <summary>
        /// One reusable instance per logical sound name, plus numbered keys such as "bomb_land0"
        /// that FORCE mode adds.
        /// </summary>
        Dictionary<string, SoundEffectInstance> soundInstances;
        /// <summary>
        /// Tracks keyed by asset name; these are the IDs triggerBGM takes.
        /// </summary>
        Dictionary<string, SoundEffect> music;
        Dictionary<string, SoundEffectInstance> musicInstances;
        /// <summary>
        /// Instance keys waiting for playQueue to start them in one pass.
        /// </summary>
        List<string> soundQueue;

        /// <summary>
        /// ID last started by triggerBGM, possibly "nomusic"; null before any track and after
        /// stopBGM.
        /// </summary>
        string currentTrack;

        Game1 game;

        public SoundPlayer(Game1 game)
        {
            this.game = game;

            sounds = new Dictionary<string, SoundEffect>();
            soundInstances = new Dictionary<string, SoundEffectInstance>();
            music = new Dictionary<string, SoundEffect>();
            musicInstances = new Dictionary<string, SoundEffectInstance>();
            soundQueue = new List<string>();

            muteMusic = false;
            musicShiftSpeed = 0;
            musicShiftValue = 0;

            // Sound effects start at full level and music at half.
            sfxVal = 1.0f;
            sfxVol = sfxVal;
            bgmVal = 0.5f;
            bgmVol = bgmVal;

        }

        /// <summary>
        /// Must run before any playSnd or triggerBGM, since both look up the tables filled here.
        /// </summary>
        public void load(ContentManager c)
        {
            loadSounds(c);
            loadMusic(c);
        }

        public void updateVolumes()
        {
            // Each frame moves bgmVol by musicShiftSpeed toward bgmVal: down for a duck or a
            // fade-out, up when resetMusicVol raises the target again (not while muted).
            if(bgmVol > bgmVal)
            {
                bgmVol -= musicShiftSpeed;

                // A fade-out, whose target is 0, stops every track once it gets there and brings
                // back the level it faded from; a duck keeps the music playing at its lower level.
                if(bgmVol <= bgmVal)
                {
                    // Clamping stops the volume from overshooting the target, since the step
                    // rarely lands on it exactly; e.g. from 0.5 toward 0.15 at 0.00875 per call
                    // takes about 40 calls.
                    bgmVol = bgmVal;
                    musicShiftSpeed = 0.0f;
                    if (bgmVal == 0)
                    {
                        stopBGM();
                        // After a fade from 0.5, bgmVal returns to 0.5 while bgmVol stays at 0;
                        // triggerBGM lifts bgmVol back to the target when the next track starts.
                        bgmVal = musicShiftValue;
                        musicShiftValue = 0;
                    }
                    foreach (var entry in musicInstances)
                    {
                        entry.Value.Volume = bgmVal;
                    }
                }
                else
                {
                    foreach (var entry in musicInstances)
                    {
                        entry.Value.Volume = bgmVol;
                    }
                }    
            }
            else if (bgmVol < bgmVal && musicShiftSpeed > 0 && !muteMusic)
            {
                // Math.Min makes the last step land exactly on bgmVal, so the equality test below
                // can end the rise; e.g. 0.15 rising by 0.00875 toward 0.5 takes about 40 calls.
                bgmVol = Math.Min(bgmVol + musicShiftSpeed, bgmVal);
                if (bgmVol == bgmVal)
                {
                    musicShiftSpeed = 0.0f;
                }
                foreach (var entry in musicInstances)
                {
                    entry.Value.Volume = bgmVol;
                }
            }

        }

        /// <summary>
        /// Starts every instance queued by playSnd with queue set, in queue order, then empties the
        /// queue so each request plays once.
        /// </summary>
        public void playQueue()
        {
            foreach(string snd in this.soundQueue)
            {
                this.soundInstances[snd].Play();
            }

            this.soundQueue.Clear();
        }

        /// <summary>
        /// Full effect volume, no pitch change, centred pan, PASSIVE mode, played at once.
        /// </summary>
        public void playSnd(string snd)
        {
            playSnd(snd, 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Same defaults as the one-argument form, with the mode chosen by the caller.
        /// </summary>
        public void playSnd(string snd, string mode)
        {
            playSnd(snd, 1.0f, 0.0f, 0.0f, mode, false);
        }

        /// <summary>
        /// Chosen volume, pitch and pan in PASSIVE mode, played at once rather than queued.
        /// </summary>
        public void playSnd(string snd, float volPercent, float pitch, float pan)
        {
            playSnd(snd, volPercent, pitch, pan, "PASSIVE", false);
        }

        /// <summary>
        /// volPercent scales the current effect volume. mode decides what happens when the name
        /// already has an instance: REPLACE restarts it, PASSIVE leaves a playing one alone, and
        /// FORCE adds a parallel copy; any other mode plays nothing once an instance exists. With
        /// queue set, the instance is only prepared and its key is left for playQueue.
        /// </summary>
        public void playSnd(string snd, float volPercent, float pitch, float pan, string mode = "PASSIVE", bool queue = false)
        {
            float volume;

            // E.g. volPercent 0.5 with sfxVol 0.8 gives 0.4; while effects are muted every sound
            // gets 0.
            volume = volPercent*sfxVol;

            // variant runs first, so each step variant keeps its own instance key as well as its
            // own asset.
            snd = variant(snd);

            string sound = getSoundFile(snd);

            // A null asset name, from an unknown name or from an entry mapped to no sound, makes
            // the call do nothing.
            if (sound != null)
            { 
            // Only assets found by loadSounds can play; an asset name that was never loaded is
            // ignored.
            if (sounds.ContainsKey(sound))
            {
                if (soundInstances.ContainsKey(snd))
                {
                    if (mode == "REPLACE")
                    {
                        // A playing instance is stopped, disposed and dropped. The recursive call
                        // then finds no key and takes the branch that creates a fresh instance, so
                        // the sound restarts from the beginning and the recursion goes only one
                        // level deep.
                        if(soundInstances[snd].State == SoundState.Playing)
                        {
                            soundInstances[snd].Stop();
                            soundInstances[snd].Dispose();
                            soundInstances.Remove(snd);
                            playSnd(snd, volPercent, pitch, pan, "REPLACE", queue);
                            return;
                        }

                        // A stopped or paused instance is reused with the new settings.
                        soundInstances[snd].Pitch = pitch;
                        soundInstances[snd].Pan = pan;
                        soundInstances[snd].Volume = volume;

                        if (queue)
                        {
                            this.soundQueue.Add(snd);
                        }
                        else
                        {
                            soundInstances[snd].Play();
                        }
                    }
                    else if (mode == "PASSIVE")
                    {
                        // While the instance is still playing the request is dropped, so rapid
                        // repeats neither stack nor restart.
                        if (soundInstances[snd].State != SoundState.Playing)
                        {
                            soundInstances[snd].Pitch = pitch;
                            soundInstances[snd].Pan = pan;
                            soundInstances[snd].Volume = volume;

                            if (queue)
                            {
                                this.soundQueue.Add(snd);
                            }
                            else
                            {
                                soundInstances[snd].Play();
                            }
                        }
                    }
                    else if (mode == "FORCE")
                    {
                        // Each FORCE call plays under the key snd plus a number, "bomb_land0",
                        // "bomb_land1" and so on: the first whose instance has stopped and is not
                        // queued is played again, and a new instance is added only while all of
                        // them are busy.
                        var count = 0;
                        // The plain key is not part of this numbering: FORCE is reached only once
                        // an instance under snd itself exists, and the numbered copies start at
                        // snd followed by 0.
                        while (soundInstances.ContainsKey(snd + count) && (soundInstances[snd + count].State != SoundState.Stopped || soundQueue.Contains(snd + count)))
                        {
                            count++;
                        }
                        string key = snd + count.ToString();

                        if (!soundInstances.ContainsKey(key))
                        {
                            soundInstances[key] = sounds[sound].CreateInstance();
                        }

                        soundInstances[key].Pitch = pitch;
                        soundInstances[key].Pan = pan;
                        soundInstances[key].Volume = volume;

                        if (queue)
                        {
                            this.soundQueue.Add(key);
                        }
                        else
                        {
                            soundInstances[key].Play();
                        }
                    }
                }
                else
                {
                    // The first request for a name creates its instance whatever the mode, so
                    // FORCE only adds numbered copies from the second call on.
                    soundInstances[snd] = sounds[sound].CreateInstance();

                    soundInstances[snd].Pitch = pitch;
                    soundInstances[snd].Pan = pan;
                    soundInstances[snd].Volume = volume;

                    if (queue)
                    {
                        this.soundQueue.Add(snd);
                    }
                    else
                    {
                        soundInstances[snd].Play();
                    }
                }
            }
            }
        }

        /// <summary>
        /// Maps "player_step" to itself or to "player_step_2" with even odds, since rand.Next(0, 2)
        /// yields 0 or 1; every other name passes through unchanged.
        /// </summary>
        public string variant(string snd)
        {

            if (snd == "player_step")
            {
                var choice = game.utils.rand.Next(0, 2);

                if (choice == 0)
                {
                    return "player_step";
                }
                else
                {
                    return "player_step_2";
                }
            }

            return snd;

        }

        /// <summary>
        /// Translates a logical sound name into the asset name that loadSounds stored, and the
        /// first matching test wins. Several names share one asset, such as "heal" for the healer
        /// skill, health pickups and potions. Names with no sound, and any name not listed, give
        /// null, which playSnd treats as silence.
        /// </summary>
        public string getSoundFile(string snd)
        {

            if(snd== "player_step")
            {
                return "step";
            }

            if (snd == "player_step_2")
            {
                return "step2";
            }

            if (snd == "player_damage")
            {
                return "player_hit";
            }

            if (snd == "player_cant_move")
            {
                return "HIT3";
            }

            if (snd == "player_dead")
            {
                return "Death";
            }

            if (snd == "player_fighter_skill")
            {
                return "fighter_skill";
            }

            if (snd == "player_archer_skill_draw")
            {
                return "archer_skill_draw";
            }

            if (snd == "player_archer_skill_shot")
            {
                return "archer_skill_shot";
            }

            if (snd == "player_lancer_skill")
            {
                return "lancer_skill";
            }

            if (snd == "player_thief_skill")
            {
                return "thief_skill";
            }

            if (snd == "player_knight_skill")
            {
                return "armor";
            }

            if (snd == "player_healer_skill")
            {
                return "heal";
            }

            if (snd == "player_cant_skill")
            {
                return "denied_2";
            }

            if (snd == "coin_pickup")
            {
                return "coin_new";
            }

            if (snd == "health_pickup")
            {
                return "heal";
            }

            if (snd == "armor_pickup")
            {
                return "armor";
            }

            if (snd == "item_active")
            {
                return "toggle_item";
            }

            if (snd == "item_pick")
            {
                return "pick";
            }

            if (snd == "potion_use")
            {
                return "heal";
            }

            if (snd == "kunai")
            {
                return "Kunai";
            }

            if (snd == "axe")
            {
                return "axethrow";
            }

            if (snd == "max_hp_up")
            {
                return "max_hp_up";
            }

            if (snd == "full_hp")
            {
                return "full_hp";
            }

            if (snd == "antidote")
            {
                return "antidote";
            }

            if (snd == "elixir")
            {
                return "elixir";
            }

            if (snd == "bomb_throw")
            {
                return "bomb_throw";
            }

            if (snd == "bomb_land")
            {
                return "bomb_land";
            }

            if (snd == "bomb_explode")
            {
                return "bomb_explode";
            }

            if (snd == "res_start")
            {
                return "res2";
            }

            if (snd == "res_end")
            {
                return "res";
            }

            if (snd == "skelly_damage")
            {
                return "skel_hit";
            }

            if (snd == "goblin_damage")
            {
                return "gobhit";
            }

            if (snd == "enemy_death")
            {
                return "Bang";
            }

            if (snd == "wizard_beam")
            {
                return "wizardbeam";
            }

            if (snd == "wizard_hit")
            {
                return "wizard_hit";
            }

            if (snd == "wizard_move")
            {
                return "wizard_mov";
            }

            if (snd == "mimic_spawn")
            {
                return "mimicspawn";
            }

            if (snd == "mimic_hit")
            {
                return "mimichit";
            }

            if (snd == "slime_hit")
            {
                return "slime_hit";
            }

            if (snd == "slime_move")
            {
                return "slime_mov";
            }

            if (snd == "plant_hit")
            {
                return "planthit";
            }

            if (snd == "plant_spike")
            {
                return "plantspike";
            }

            if (snd == "shroomer_hit")
            {
                return "shroomer_hit";
                }

            if (snd == "squid_hit")
            {
                return "squid_hit";
            }

            if (snd == "shark_swim")
            {
                return "sharkswim";
            }

            if (snd == "shark_hit")
            {
                return "sharkhit";
            }

            if (snd == "shark_spawn")
            {
                return "water_splash";
            }

            if (snd == "snek_spit")
            {
                return "snekspit";
            }

            if (snd == "snek_hit")
            {
                return "snekhit";
            }

            if (snd == "cyclops_hit")
            {
                return "cyclops_hit";
            }

            if (snd == "cyclops_jump")
            {
                return "cyclops_jump";
            }

            if (snd == "cyclops_land")
            {
                return "cyclops_land";
            }

            if(snd == "hive_hit")
            {
                return "hive_hit";
            }

            if (snd == "hive_death")
            {
                return "hive_spawndeath";
            }

            if (snd == "fly_hit")
            {
                return "fly_hit";
            }

            if (snd == "enemy_step")
            {
                return "step3";
            }

            if (snd == "enemy_charge")
            {
                return "charging";
            }

            if (snd == "boss_intro")
            {
                return "boss_intro";
            }

            if (snd == "boss_fade")
            {
                return "boss_fade";
            }

            if (snd == "boss_hurt")
            {
                return "boss_hurt";
            }

            if (snd == "boss_block")
            {
                return "boss_block";
            }

            if (snd == "boss_laugh")
            {
                return "boss_laugh";
            }

            if (snd == "boss_tele")
            {
                return "boss_tele";
            }

            if (snd == "boss_trap")
            {
                return "boss_trap";
            }

            if (snd == "boss_death")
            {
                return "boss_death";
            }

            if (snd == "crate_break")
            {
                return "Bang";
            }

            if (snd == "chest_open")
            {
                return "chestopen";
            }

            if (snd == "shroom_head")
            {
                return "shroomhead";
            }

            if (snd == "shroom_head_explode")
            {
                return "shroomheadexp";
            }

            if (snd == "shop_enter")
            {
                return "shop_enter";
            }

            if (snd == "snek_ball")
            {
                return "snakesplash";
            }

            if (snd == "rock_fall")
            {
                return "rockfall";
            }

            if (snd == "rock_crash")
            {
                return "rockscrash";
            }

            if (snd == "hole_break")
            {
                return "floor_crack";
            }

            if (snd == "shop_enter")
            {
                return "shopenter";
            }

            if (snd == "shop_buy")
            {
                return "upgrade";
            }

            if (snd == "spike_trigger")
            {
                return "spike";
            }
            if (snd == "dart_trigger")
            {
                return "dart";
            }
            if (snd == "flower_trigger")
            {
                return null;
            }

            if (snd == "slip_trap")
            {
                return "slip";
            }

            if (snd == "noise_trap")
            {
                return "confuse_trap";
            }

            if (snd == "pause")
            {
                return "pause";
            }

            if (snd == "menu_back")
            {
                return "menuback";
            }

            if (snd == "menu_move")
            {
                return "menumove";
            }

            if (snd == "menu_accept")
            {
                return "menuselect";
            }

            if (snd == "transition")
            {
                return null;
            }

            if (snd == "rwtw")
            {
                return "rwtw";
            }

            if (snd == "progress_unlock")
            {
                return "unlocked";
            }

            if (snd == "char_unlock")
            {
                return "upgrade";
            }

            if (snd == "char_upgrade")
            {
                return "upgrade2";
            }

            if (snd == "reset_progress")
            {
                return "reset";
            }

            if (snd == "progress")
            {
                return "progress";
            }

            if (snd == "spin_notch")
            {
                return "spin_notch";
            }

            if (snd == "spin_good")
            {
                return "spin_good";
            }

            if (snd == "spin_bad")
            {
                return "spin_bad";
            }

            if (snd == "meter_draw")
            {
                return "meter_draw";
            }

            if (snd == "meter_release")
            {
                return "meter_release";
            }

            if (snd == "parry_alert")
            {
                return "alert";
            }

            if (snd == "armor_damage")
            {
                return "skelly_damage";
            }

            if (snd == "miss")
            {
                return "test";
            }

            if (snd == "dodge")
            {
                return "test";
            }

            if (snd == "critical")
            {
                return null;
            }

            if (snd == "denied")
            {
                return "denied_2";
            }

            if (snd == "critical_flash")
            {
                return "critical_flash";
            }

            if (snd == "critical_hit")
            {
                return "critical_hit";
            }

            if (snd == "combat_start")
            {
                return "fightstart";
            }

            if (snd == "skill_charge")
            {
                return "skill_charge";
            }

            if (snd == "beep")
            {
                return "beep";
            }

            if (snd == "drown")
            {
                return "water_splash";
            }

            if (snd == "fall")
            {
                return "fall";
            }

            if (snd == "block")
            {
                return "block";
            }

            if (snd == "win")
            {
                return "win";
            }

            return null;

        }

        /// <summary>
        /// Arguments are in hundredths, and rand.Next excludes its upper bound, so the defaults
        /// give a pitch from -1.00 to 0.99 in steps of 0.01; e.g. a draw of 25 yields 0.25.
        /// </summary>
        public float randomPitch(int pitchMin = -100, int pitchMax = 100)
        {
            float pitch = game.utils.rand.Next(pitchMin, pitchMax)/100.0f;

            return pitch;
        }

        /// <summary>
        /// Sets the target and the current music volume together, so the level jumps instead of
        /// sliding; the music instances are not written here. Without force, a non-zero level is
        /// ducked at once: setBGMVol(0.5) leaves bgmVal and bgmVol at 0.15, with 0.35 saved and a
        /// speed of 0.00875, and resetMusicVol later raises the volume back to 0.5. With force the
        /// level is set as given, and 0 also drops any saved amount.
        /// </summary>
        public void setBGMVol(float vol, bool force = false)
        {
            this.bgmVal = vol;
            
            if(vol != 0 && !force)
            {
                // Clearing the saved amount first lets shiftVolPercentage run, since it does
                // nothing while a shift is pending.
                this.musicShiftValue = 0;
                this.shiftVolPercentage(70);
            }
            if (vol == 0)
            {
                this.musicShiftValue = 0;
            }

            this.bgmVol = bgmVal;
        }

        /// <summary>
        /// Current volume as written to instances, including any duck, fade or mute.
        /// </summary>
        public float getBGMVol()
        {
            return bgmVol;
        }

        /// <summary>
        /// Full chosen level: the target plus whatever a duck or fade has set aside, e.g. 0.15 +
        /// 0.35 = 0.5.
        /// </summary>
        public float getBGMVal()
        {
            return bgmVal + musicShiftValue;
        }

        /// <summary>
        /// Writes the new volume to every music instance at once. bgmVal is untouched, so unmuting
        /// returns to the target, which is the ducked level while a duck is active.
        /// </summary>
        public void muteBGM(bool mute)
        {
            this.muteMusic = mute;

            if (mute)
            {
                this.bgmVol = 0.0f;
            }
            else
            {
                this.bgmVol = bgmVal;
            }

            foreach (var entry in musicInstances)
            {
                entry.Value.Volume = bgmVol;
            }
        }

        public bool isMute()
        {
            return this.muteMusic;
        }

        /// <summary>
        /// Only changes sfxVol, which playSnd reads when a sound starts; instances already playing
        /// keep their volume.
        /// </summary>
        public void muteSFX(bool mute)
        {
            this.muteSnd = mute;

            if (mute)
            {
                this.sfxVol = 0.0f;
            }
            else
            {
                this.sfxVol = sfxVal;
            }
        }

        public bool isMuteSFX()
        {
            return this.muteSnd;
        }

        /// <summary>
        /// Unless music is muted, this first snaps the current volume to the target. A repeated ID
        /// changes nothing else, so a playing track is not restarted. A new ID is recorded, and
        /// "nomusic" plays nothing while leaving other tracks as they are. Any other ID plays
        /// looped from volume 0, creating its instance on first use, and the other tracks keep
        /// playing.
        /// </summary>
        public void triggerBGM(string ID, bool immediate)
        {
            if (!muteMusic)
            {
                this.bgmVol = bgmVal;
            }

            if (this.currentTrack != ID)
            {
                currentTrack = ID;

                if (ID != "nomusic")
                {
                    // music[ID] is read directly, so the ID must be a loaded track name; a key
                    // that is not in the table throws.
                    if (!musicInstances.ContainsKey(ID))
                    {
                        var instance = music[ID].CreateInstance();

                        instance.IsLooped = true;
                        instance.Volume = 0.0f;

                        instance.Play();

                        musicInstances.Add(ID, instance);
                    }
                    else
                    {
                        musicInstances[ID].Volume = 0.0f;
                        musicInstances[ID].Play();
                    }

                    // With immediate, the new track takes the current volume and every other
                    // instance goes silent at once. Without it, the track stays at 0 until a later
                    // volume write, by updateVolumes during a shift or by muteBGM, sets all
                    // instances alike.
                    if (immediate)
                    {
                        musicInstances[ID].Volume = bgmVol;

                        foreach (var entry in musicInstances)
                        {
                            if (entry.Key != ID)
                            {
                                entry.Value.Volume = 0.0f;
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// rand.Next(0, 11) yields 0 to 10, mapped to IDs "01" to "11", each equally likely.
        /// </summary>
        public string getRandomDungeonTrack()
        {
            var result = game.utils.rand.Next(0, 11);

            switch (result)
            {
                case 0: return "01";
                case 1: return "02";
                case 2: return "03";
                case 3: return "04";
                case 4: return "05";
                case 5: return "06";
                case 6: return "07";
                case 7: return "08";
                case 8: return "09";
                case 9: return "10";
                case 10: return "11";

            }

            return "01";
        }

        /// <summary>
        /// Maps biome numbers 0 to 5 to track IDs. Biome 4 gets "nomusic", which triggerBGM records
        /// without playing, and any other number falls back to "biome_01".
        /// </summary>
        public string getTrack(int biomeID)
        {
            switch (biomeID)
            {
                case 0: return "biome_01";
                case 1: return "biome_02";
                case 2: return "biome_03";
                case 3: return "biome_04";
                case 4: return "nomusic";
                case 5: return "homestretch";

            }

            return "biome_01";
        }

        /// <summary>
        /// Lowers the target by a share of itself and saves that share for resetMusicVol;
        /// updateVolumes then slides the current volume down over about 40 calls. E.g. 70 with
        /// bgmVal 0.5 saves 0.35, leaves a target of 0.15 and sets a speed of 0.00875.
        /// </summary>
        public void shiftVolPercentage(int percentage)
        {
            // While a duck or fade is pending nothing changes, so repeated ducks never compound.
            if (musicShiftValue == 0)
            {
                var value = ((percentage / 100.0f) * bgmVal);

                this.musicShiftValue = value;

                this.bgmVal -= value;

                this.musicShiftSpeed = (value / 40);
            }
            
        }

        /// <summary>
        /// Adds the saved share back to the target, and updateVolumes then raises the current
        /// volume to it; nothing happens when no share is saved. A new speed, the gap divided by
        /// 40, is set only when no shift is running: from 0.15 to 0.5 that is 0.00875 per call. If
        /// a duck or fade is still under way, its speed is kept and the movement turns upward, so a
        /// fade-out in progress is cancelled.
        /// </summary>
        public void resetMusicVol()
        {

            if (this.musicShiftValue != 0)
            {

                this.bgmVal += this.musicShiftValue;

                this.musicShiftValue = 0;

                if (musicShiftSpeed == 0)
                {
                    var speed = (bgmVal - bgmVol);
                    musicShiftSpeed = (speed / 40);
                }
            }
        }

        /// <summary>
        /// Stops every instance but keeps it in the table for triggerBGM to reuse; clearing
        /// currentTrack lets the next triggerBGM start even the same ID again.
        /// </summary>
        public void stopBGM()
        {
            foreach (var entry in musicInstances)
            {
                entry.Value.Stop();
            }

            this.currentTrack = null;
        }

        /// <summary>
        /// Pauses only the current track; with "nomusic" or no track there is nothing to pause.
        /// </summary>
        public void pauseBGM()
        {
            if (currentTrack != "nomusic")
            {
                if (currentTrack != null)
                {
                    // currentTrack may have no instance, for example after clearMusicBank.
                    if (musicInstances.ContainsKey(currentTrack) && this.musicInstances[currentTrack] != null)
                    {
                        this.musicInstances[currentTrack].Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Resumes the current track's instance and returns true; returns false when there is no
        /// current track or no instance for it.
        /// </summary>
        public bool resumeBGM()
        {

            if (currentTrack != null)
            {
                if (musicInstances.ContainsKey(currentTrack) && musicInstances[currentTrack] != null)
                {
                    musicInstances[currentTrack].Resume();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empties the instance table; nothing is stopped here. currentTrack is kept, so pauseBGM
        /// and resumeBGM find no instance for it, and triggerBGM creates fresh instances for other
        /// IDs.
        /// </summary>
        public void clearMusicBank()
        {
            musicInstances.Clear();
        }

        /// <summary>
        /// True while a track ID is recorded, "nomusic" included, or while any music instance
        /// exists, even a stopped one.
        /// </summary>
        public bool isBGM()
        {
            if (this.currentTrack != null)
            {
                return true;
            }
            else
            {
                if(musicInstances.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets a zero target with a fixed speed; updateVolumes then lowers the volume by 0.007 per
        /// update and stops all music when it reaches the target. The level it fades from is kept
        /// with any ducked amount, for the music that follows.
        /// </summary>
        public void musicFadeOut()
        {
            this.musicShiftSpeed = 0.007f;
            // E.g. when ducked to 0.15 with 0.35 saved, the saved amount becomes 0.5, the full
            // level.
            this.musicShiftValue += bgmVal;
            this.bgmVal = 0;
        }

        /// <summary>
        /// Stores the chosen level and applies it at once unless effects are muted.
        /// </summary>
        public void setSFXVol(float vol)
        {
            this.sfxVal = vol;
            this.sfxVol = muteSnd ? 0.0f : sfxVal;
        }

        public float getSFXVol()
        {
            return this.sfxVol;
        }

        /// <summary>
        /// Chosen level whatever the mute state; getSFXVol returns the level in effect.
        /// </summary>
        public float getSFXVal()
        {
            return this.sfxVal;
        }

        /// <summary>
        /// Toggles the effective volume between 0 and the chosen level without changing muteSnd, so
        /// isMuteSFX keeps its value.
        /// </summary>
        public void muteSndFx()
        {
            if(this.sfxVol != 0)
            {
                this.sfxVol = 0.0f;
            }
            else
            {
                this.sfxVol = sfxVal;
            }
        }

        /// <summary>
        /// Reads the file list from the app's packaged assets, strips ".xnb" and loads each file
        /// through the ContentManager under "Sounds/". The resulting key is the asset name that
        /// getSoundFile returns, and a repeated name replaces the earlier entry.
        /// </summary>
        public void loadSounds(ContentManager c)
        {
            var context = Android.App.Application.Context;
            var assets = context.Assets;

            var sfx = assets.List("Content/Sounds");

            foreach(string file in sfx)
            {
                var filename = file.Replace(".xnb", "");

                var sound = c.Load<SoundEffect>("Sounds/" + filename);

                this.sounds[filename] = sound;
            }
        }

        /// <summary>
        /// Uses the same scheme for "Content/Music": each file name without ".xnb" becomes a track
        /// ID, such as those that getTrack and getRandomDungeonTrack return.
        /// </summary>
        public void loadMusic(ContentManager c)
        {
            var context = Android.App.Application.Context;
            var assets = context.Assets;

            var tracks = assets.List("Content/Music");

            foreach (string file in tracks)
            {
                var filename = file.Replace(".xnb", "");

                var track = c.Load<SoundEffect>("Music/" + filename);

                this.music[filename] = track;
            }

        }
    }
}
