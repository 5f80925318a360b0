/*
 * Runs a single-player bank robbery mission inside the game, driven entirely from the per-frame
 * tick handler. The constructor fills fixed world positions, animation phase tables and hack-bar
 * state, reads payout and wanted-level settings from an ini file, places a map blip, and then
 * hooks the tick. A tick starts the robbery when the player presses the context control near the
 * entrance, and RobberyIndex then walks through numbered stages: guards, two gates, a hack, the
 * vault, a third gate, two carts and the escape. Two separate per-tick machines,
 * cashgrabbingactive with grabbingscene and minigameActive with minigameIndex, run the cart grab
 * and the hack minigame; the stages start them and wait on their flags. Passed_Index shows the
 * success message and pays take after the escape, and a death check undoes the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Drawing;  

namespace PacificStandard
{
    /// <summary>
    /// Keeps all mission state in fields because each stage runs over many ticks, and a field set
    /// in one RobberyIndex case is usually read in a later one. Ending a run means restoring these
    /// fields, which case 140 and the death branch both do field by field.
    /// </summary>
    public class Main : Script
    {
        /// <summary>
        /// Settings object loaded once in the constructor. Its values are read only there, so edits
        /// to the ini file take effect the next time the script is constructed.
        /// </summary>
        ScriptSettings KeysData;
        /// <summary>
        /// Bank blip positions. The constructor first removes any active blip sitting exactly on
        /// one of these points and then adds its own blip there, so a blip already at the same spot
        /// is replaced rather than doubled.
        /// </summary>
        private List<Vector3> PacificLocations = new List<Vector3>();
        /// <summary>
        /// Holds two different props in turn: the thermite charge during the gate stages (10, 15
        /// and 90) and the laptop during the hack stages (30 to 60). Whatever it holds must still
        /// exist when CreateBlockingHackingScene animates it or when a Gate_Lock_Break sound reads
        /// its position.
        /// </summary>
        Prop _thermiteProp;
        /// <summary>
        /// Loose bag prop that plays synchronized animations while DelDuffel hides the worn bag.
        /// Each stage that spawns it deletes it again before AddDuffel puts the worn bag back.
        /// </summary>
        Prop bagProp;
        Prop _card;
        Prop door;
        Prop door2;
        Ped Guard1;
        Ped Guard2;
        /// <summary>
        /// Stays -1 until case 0 obtains an ID; GET_SOUND_ID is retried until it returns anything
        /// other than -1. Case 140 and the death branch release it.
        /// </summary>
        int Checkpoint_Sound = -1;
        int Alarm_Sound;
        int MovementSound;
        /// <summary>
        /// Success-message state: -1 idle, 0 request the movie, 1 wait for it and pay, 2 show it
        /// and animate it out, 3 release it. Case 140 sets it to 0, and it is checked at the top of
        /// every tick whether or not a robbery is active.
        /// </summary>
        int Passed_Index = -1;
        int Scale;
        /// <summary>
        /// Deadline in game milliseconds for the Passed_Index stages. Case 2 also moves it back by
        /// 100 so that the anim-out method is sent only once.
        /// </summary>
        int time;
        int _thermiteSceneId;
        int Vault_Sound;
        bool firstbounce = false;
        bool cashgrabbingactive = false;
        Prop cashProp;
        private List<Vector3> CopCarLocations = new List<Vector3>();
        private List<Vector3> CopLocations = new List<Vector3>();
        private List<Vehicle> Cars = new List<Vehicle>();
        private List<Ped> Peds2Delete = new List<Ped>();
        private List<Vector3> HostageLocations = new List<Vector3>();
        private List<Ped> Hostages = new List<Ped>();
        private List<Vector3> TellerLocations = new List<Vector3>();
        private List<Ped> Tellers = new List<Ped>();
        /// <summary>
        /// Colour-coded word appended to subtitles and help text. Case 0 sets it together with
        /// pilevalue, so the prompts name the loot type the carts actually hold.
        /// </summary>
        string valuable;
        int cashstackvalue = 55500;
        /// <summary>
        /// The initializer value 5 does not survive construction, because the constructor reads
        /// WantedLevel with a default of 3. The value becomes the maximum wanted level once a guard
        /// dies, and the actual wanted level in case 130.
        /// </summary>
        int wantedlevel = 5;
        bool showblip = true;
        /// <summary>
        /// Latch that makes the hostages and tellers cower only once, on the first tick either
        /// guard is found dead. Case 135 and the death branch clear it for the next run.
        /// </summary>
        bool cowerhostages = false;
        bool vaultopened = false;
        bool firsttimevault = false;
        /// <summary>
        /// Middle of the lobby. Case 0 uses it as the origin of the ped and prop sweep, and case 5
        /// plays the alarm sound there.
        /// </summary>
        Vector3 Centre = new Vector3(247.2123f, 221.3786f, 105.294f);

        /// <summary>
        /// True from the start prompt until case 140 or the death branch ends the run. While it is
        /// false, the stage switch and the take display are skipped and only the start prompt is
        /// checked.
        /// </summary>
        bool active = false;
        /// <summary>
        /// Current mission stage; -1 means no stage runs. Each case sets the next value itself, in
        /// the order 0, 5, 10, 11, 15, 16, 20, 30, 40, 50, 60, 70, 90, 100, 110, 120, 130, 135,
        /// 140, with 110 and 120 alternating once per cart.
        /// </summary>
        int RobberyIndex = -1;
        /// <summary>
        /// Heading in degrees shared by every cop car that case 135 spawns.
        /// </summary>
        float copcarheading = 200f;
        /// <summary>
        /// Cart-grab state: -1 idle, 0 intro, 10 idle pose or waiting, 20 grabbing, 30 start of the
        /// exit, 40 exit running. Robbery stages 110 and 120 read the value 40 to tell that a cart
        /// is finished.
        /// </summary>
        int grabbingscene = -1;
        /// <summary>
        /// Running payout for this run. Each RELEASE_CASH_DESTROY event adds pilevalue,
        /// Passed_Index case 1 adds the total to the player's money and then zeroes it, and the
        /// death branch zeroes it without paying.
        /// </summary>
        int take = 0;
        /// <summary>
        /// Model spawned in the player's left hand during each grab. Case 0 switches it to a gold
        /// bar when the gold carts are chosen.
        /// </summary>
        string grabProp = "hei_prop_heist_cash_pile";
        /// <summary>
        /// Spot where the player starts the hack; case 20 draws a marker here and gives the prompt
        /// within 1.6 metres.
        /// </summary>
        private Vector3 groundHack = new Vector3(253.6136f, 228.2907f, 100.6832f);
        /// <summary>
        /// Set on every release event and cleared by whichever branch handles the remaining
        /// Multiply count in that same tick.
        /// </summary>
        bool triggerreset = false;
        bool fixvault = false;
        bool FirstCart = false;
        bool SecondCart = false;
        /// <summary>
        /// Vault door yaw that case 70 steps down. Case 60 seeds it from the door prop's current
        /// rotation, so the turn starts from wherever the door is.
        /// </summary>
        float rotaz = 160f;
        /// <summary>
        /// Saved phase of the cart's disappear animation. A new grab scene, the idle scene and the
        /// exit scene all resume the cart at this phase, so the cart's fill does not jump between
        /// scenes.
        /// </summary>
        float scenephase = 0f;
        /// <summary>
        /// Set by the first tap while no grab is being rebuilt (noresets false). Grab case 20 sees
        /// it, builds a fresh grab scene and then clears it.
        /// </summary>
        bool grabbingreset = false;
        /// <summary>
        /// Number of queued grabs, from 0 to 4. Each tap adds one and raises the scene rate, and
        /// each release event removes one. The rate follows the count: 1 gives 0.85, 2 gives 1.05,
        /// 3 gives 1.20 and 4 gives 1.42.
        /// </summary>
        int Multiply = 0;
        /// <summary>
        /// Blocks further rebuild requests while a grab scene built in case 20 works through its
        /// queue. It is cleared when Multiply falls back to 0, so the next tap can start a new
        /// scene.
        /// </summary>
        bool noresets = false;
        float scenerate = 1f;
        /// <summary>
        /// One-shot flags for grab case 20: only the first grab on a cart jumps to startingphase.
        /// Grab case 40 and the death branch set them back so the next cart does the same.
        /// </summary>
        bool firsttime1 = true;
        bool firsttime2 = true;
        bool firsttime3 = true;
        float grabbingscenephase = 0f;
        /// <summary>
        /// Synchronized scene handles. 01 and 02 carry the player, bag and cart while grabbing; 04
        /// and 05 hold each cart at its starting phase from case 0. Case 100 reuses 02 for both
        /// carts, so 02 ends up holding cart2's scene.
        /// </summary>
        int scenegrabbing01;
        int scenegrabbing02;
        int scenegrabbing04;
        int scenegrabbing05;
        /// <summary>
        /// Phase at which grabbing begins on the chosen cart. It is drawn at random in case 0 and
        /// copied again from cart1phase or cart2phase in case 110 when a grab starts.
        /// </summary>
        float startingphase;
        float phase;
        /// <summary>
        /// The cart currently being grabbed. Case 110 points it at cart1 or cart2, and the grab
        /// machine builds every scene at this prop's position and rotation.
        /// </summary>
        Prop cart;
        Prop cart1;
        Prop cart2;
        /// <summary>
        /// Existing world prop found by model near the vault in case 60; case 70 rotates it to open
        /// the vault.
        /// </summary>
        Prop VaultDoor;
        /// <summary>
        /// Set when the mpheist3 DLC check fails. In that case case 0 always uses the older cash
        /// cart model and gold is never offered.
        /// </summary>
        bool old = false;
        /// <summary>
        /// Starting phases for cash carts. Case 0 picks one per cart with Random.Next(Count); for
        /// example index 3 gives 0.3152093.
        /// </summary>
        List<float> startingphasevalues = new List<float>();
        /// <summary>
        /// Starting phases for the gold cart: the three highest cash values plus 0.6557924.
        /// </summary>
        List<float> startingphasevaluesgold = new List<float>();
        /// <summary>
        /// Stand points for each cart's grab prompt, checked within 1.2 metres.
        /// </summary>
        Vector3 groundcart1 = new Vector3(263.1514f, 215.3877f, 100.708f);
        Vector3 groundcart2 = new Vector3(262.3633f, 214.0968f, 100.708f);
        /// <summary>
        /// Stand points for the three thermal-charge prompts, checked within 1.4 metres in cases
        /// 10, 15 and 90.
        /// </summary>
        Vector3 groundfirstdoor = new Vector3(256.5426f, 219.4616f, 105.3111f);
        Vector3 groundseconddoor = new Vector3(261.5365f, 221.7982f, 105.308f);
        Vector3 groundthirddoor = new Vector3(253.2228f, 221.2582f, 100.708f);
        List<string> gatemodels = new List<string>();
        /// <summary>
        /// A world position plus a heading in degrees. StartDoorMelting walks the player towards
        /// it, and CreateDoorMeltingScene builds the charge scene there.
        /// </summary>
        public struct PosInfo
        {
            public Vector3 Position;
            public float Heading;

            public PosInfo(float x, float y, float z, float h)
            {
                Position = new Vector3(x, y, z);
                Heading = h;
            }
        }
        /// <summary>
        /// Charge spots for the two lobby gates and the vault gate, used by cases 10, 15 and 90 in
        /// that order.
        /// </summary>
        PosInfo _thermalCharge1Pos = new PosInfo(257.4111f, 220.1947f, 106.398f, 345.25f);
        PosInfo _thermalCharge2Pos = new PosInfo(261.7344f, 221.4117f, 106.3963f, 251.91f);
        PosInfo _thermalCharge3Pos = new PosInfo(253.0099f, 220.7463f, 101.7966f, 160.91f);
        /// <summary>
        /// Reference point for the vault. The unlock sound in case 60 and the door-state reset at
        /// the end of a run both use it.
        /// </summary>
        Vector3 _vaultPos = new Vector3(255.22826f, 223.97601f, 102.39322f);
        Vector3 _vaultRot = new Vector3(0f, 0f, 160f);
        /// <summary>
        /// Per-pile payout for gold, replaced in the constructor by the ini GoldBarValue or its
        /// default of 90500.
        /// </summary>
        int goldbarvalue = 90500;
        /// <summary>
        /// Spawn transforms for the two carts. Case 0 assigns Position again after CreateProp, then
        /// freezes each cart.
        /// </summary>
        Vector3 cart1Pos = new Vector3(263.4479f, 216.0255f, 101.1564f);
        Vector3 cart1Rot = new Vector3(0f, -0f, 142.7752f);
        Vector3 cart2Pos = new Vector3(262.289f, 213.2709f, 101.1564f);
        Vector3 cart2Rot = new Vector3(0f, -0f, -2.5f);
        /// <summary>
        /// Set by StartDoorMelting and read by CreateDoorMeltingScene, so every charge stage must
        /// call StartDoorMelting first.
        /// </summary>
        PosInfo _currentThermalPos;

        /// <summary>
        /// Looped particle handle started on the charge prop. The stage that follows each charge
        /// stops it before deleting the prop.
        /// </summary>
        int _thermalFxHandle;

        /// <summary>
        /// Handle of the hacking movie. activatescale stores it in minigame case 15, and case 20
        /// draws it every tick.
        /// </summary>
        int scaleformloading = 0;
        /// <summary>
        /// True for cash carts and false for gold. Case 100 picks the cart blip sprite and colour
        /// from it.
        /// </summary>
        bool cashblip = false;
        /// <summary>
        /// Payout per release event for the current run, copied from cashstackvalue or goldbarvalue
        /// in case 0.
        /// </summary>
        int pilevalue = 0;
        bool loadingin = true;
        bool up = false;
        bool up1 = false;
        bool up2 = false;
        bool up3 = false;
        bool up4 = true;
        bool up5 = true;
        bool up6 = true;
        bool up7 = true;

        //Minigame
        bool minigameActive = false;
        /// <summary>
        /// Hack minigame stage. Case 50 starts it at 15, which sets up the movie and the sound and
        /// moves to 20, where the bars run until every column is locked.
        /// </summary>
        int minigameIndex = -1;
        /// <summary>
        /// Index, 0 to 7, of the bar the next release judges; this bar is drawn with the
        /// highlighted sprite.
        /// </summary>
        int currentbar = 0;
        float colOneY = 0.40f;
        float colTwoY = 0.40f;
        float colThreeY = 0.40f;
        float colFourY = 0.40f;
        float colFiveY = 0.74f;
        float colSixY = 0.74f;
        float colSevenY = 0.74f;
        float colEightY = 0.74f;
        /// <summary>
        /// Short lockout after a bar locks. The per-bar checks in minigame case 20 are plain ifs in
        /// ascending order, so without this 40 ms gap the same release would also judge the next
        /// bar in the same tick.
        /// </summary>
        int barHoldUntil = Game.GameTime;
        /// <summary>
        /// Starting phase chosen for each cart in case 0. Case 100 rebuilds the cart scenes at
        /// these phases, and case 110 starts grabbing from them.
        /// </summary>
        float cart1phase = 0;
        float cart2phase = 0;
        /// <summary>
        /// Screen-Y window that counts as a hit, with both ends included. A locked bar is parked at
        /// 0.574, which lies inside it.
        /// </summary>
        private float hitWindowTop = 0.53f;
        private float hitWindowBottom = 0.62f;
        /// <summary>
        /// Per-bar lock flags; all eight true completes the hack. A miss on a later bar clears the
        /// flag of the bar before it.
        /// </summary>
        private bool column1 = false;
        private bool column2 = false;
        private bool column3 = false;
        private bool column4 = false;
        private bool column5 = false;
        private bool column6 = false;
        private bool column7 = false;
        private bool column8 = false;
        private bool skip1 = false;
        private bool skip2 = false;
        private bool skip3 = false;
        int vaulttime = Game.GameTime;
        int vaultopen = Game.GameTime;

        //Functions

        private class SSpriteInfo
        {
            /// <summary>
            /// Checked together with Moving before the easing runs. Every bar here is created with
            /// 1, so Moving alone decides whether Y is recomputed.
            /// </summary>
            public int Val0;
            /// <summary>
            /// Progress added per second of frame time, before the extra factor of 25 applied in
            /// minigame case 20.
            /// </summary>
            public double Speed;
            /// <summary>
            /// Position along the sweep from 0 to 1. It can overshoot either end by one step,
            /// because Direction flips only on the following tick.
            /// </summary>
            public double Progress;
            /// <summary>
            /// 1 while Progress rises and 0 while it falls.
            /// </summary>
            public int Direction;
            /// <summary>
            /// Cleared when a bar is locked, which freezes its Y at the parked value.
            /// </summary>
            public bool Moving;
            public SSpriteInfo(int Val0, double Speed, double Progress, int Direction, bool Moving)
            {
                this.Val0 = Val0;
                this.Speed = Speed;
                this.Progress = Progress;
                this.Direction = Direction;
                this.Moving = Moving;
            }
        }
        /// <summary>
        /// A hack bar's current screen Y.
        /// </summary>
        private class SSpriteData
        {
            public double Y;
            public SSpriteData(double Y)
            {
                this.Y = Y;
            }
        }
        /// <summary>
        /// Eight bars in screen order. Bar i is drawn at X 0.35 + 0.04 × i, so bar 7 sits at 0.63.
        /// </summary>
        List<SSpriteInfo> spriteInfos = new List<SSpriteInfo>();
        List<SSpriteData> spriteDatas = new List<SSpriteData>();
        
        /// <summary>
        /// Runs once when the script loads. It fills the position and phase tables, seeds the hack
        /// bars with rising speeds, reads the settings and sets up the blip before hooking the
        /// tick.
        /// </summary>
        public Main()
        {
            PacificLocations.Add(new Vector3(227.8271f, 213.3344f, 104.5534f));

            CopCarLocations.Add(new Vector3(207.4919f, 213.5861f, 105.374f));
            CopCarLocations.Add(new Vector3(216.0226f, 208.1189f, 105.2519f));
            CopCarLocations.Add(new Vector3(212.9689f, 197.8973f, 105.3488f));

            CopLocations.Add(new Vector3(215.7984f, 206.1547f, 104.4801f));
            CopLocations.Add(new Vector3(213.9993f, 209.3776f, 104.5925f));
            CopLocations.Add(new Vector3(205.5671f, 214.6932f, 104.6571f));
            CopLocations.Add(new Vector3(206.9705f, 211.7309f, 104.6158f));
            CopLocations.Add(new Vector3(211.3169f, 198.6649f, 104.6097f));
            CopLocations.Add(new Vector3(212.346f, 195.9817f, 104.6325f));

            TellerLocations.Add(new Vector3(246.7549f, 225.1644f, 105.3122f));
            TellerLocations.Add(new Vector3(248.9652f, 224.7668f, 105.3117f));
            TellerLocations.Add(new Vector3(241.7465f, 226.9518f, 105.3116f));
            TellerLocations.Add(new Vector3(243.8903f, 226.3424f, 105.3122f));

            HostageLocations.Add(new Vector3(242.9763f, 224.1185f, 105.3114f));
            HostageLocations.Add(new Vector3(242.5509f, 223.0894f, 105.3114f));
            HostageLocations.Add(new Vector3(246.4739f, 222.9378f, 105.3114f));
            HostageLocations.Add(new Vector3(246.1417f, 222.3014f, 105.3114f));
            HostageLocations.Add(new Vector3(245.6745f, 221.5230f, 105.3114f));
            HostageLocations.Add(new Vector3(248.3508f, 222.3307f, 105.3114f));
            HostageLocations.Add(new Vector3(251.6818f, 221.1789f, 105.3113f));
            HostageLocations.Add(new Vector3(253.5719f, 220.4916f, 105.3112f));

            startingphasevalues.Add(0.1566388f);
            startingphasevalues.Add(0.2270681f);
            startingphasevalues.Add(0.2706637f);
            startingphasevalues.Add(0.3152093f);
            startingphasevalues.Add(0.3854617f);
            startingphasevalues.Add(0.4768047f);
            startingphasevalues.Add(0.5657866f);
            startingphasevalues.Add(0.6121115f);

            startingphasevaluesgold.Add(0.4768047f);
            startingphasevaluesgold.Add(0.5657866f);
            startingphasevaluesgold.Add(0.6121115f);
            startingphasevaluesgold.Add(0.6557924f);

            // Speeds rise from 0.000275 for the first bar to 0.0005225 for the last, so each later
            // bar sweeps faster than the one before it.
            spriteInfos.Add(new SSpriteInfo(1, 0.000275, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.00030250000000000003, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.0003575, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.00041250000000000005, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.00044000000000000007, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.00046750000000000003, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.000495, 0, 1, true));
            spriteInfos.Add(new SSpriteInfo(1, 0.0005225000000000001, 0, 1, true));

            // The start Y of 0.4 does not last: the first case-20 tick recomputes Y from Progress
            // 0, which Ease turns into 0.744.
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));
            spriteDatas.Add(new SSpriteData(0.4000000059604645));

            // Any missing key falls back to the default given in its GetValue call.
            KeysData = ScriptSettings.Load("scripts//PacificStandard.ini");
            cashstackvalue = KeysData.GetValue<int>("settings", "CashStackValue", 55500);
            goldbarvalue = KeysData.GetValue<int>("settings", "GoldBarValue", 90500);
            // The default here is 3, which replaces the field's initializer of 5.
            wantedlevel = KeysData.GetValue<int>("settings", "WantedLevel", 3);
            showblip = KeysData.GetValue<bool>("blips", "ShowBlips", true);

            // The DLC check picks the cart set. Without mpheist3 the script sets old, and case 0
            // then spawns only the older cash cart model.
            bool heist3Present = Function.Call<bool>(Hash.IS_DLC_PRESENT, Function.Call<int>(Hash.GET_HASH_KEY, "mpheist3"));
            if (heist3Present == false)
            {
                old = true;
            }

            // Drops blips that sit exactly on a bank location. The equality is exact, so a blip
            // even slightly off the point is kept.
            Blip[] b = World.GetActiveBlips();
            if (b.Count() > 0)
            {
                for (int i = 0; i < b.Count(); i++)
                {
                    for (int i2 = 0; i2 < PacificLocations.Count; i2++)
                    {
                        if (b[i].Position == PacificLocations[i2])
                        {
                            b[i].Remove();
                        }
                    }
                }
            }

            if (showblip == true)
            {
            for (int irt = 0; irt < PacificLocations.Count; irt++)
            {
                    Blip blip = World.CreateBlip(PacificLocations[irt]);
                    blip.Sprite = (BlipSprite)434;
                    blip.Color = BlipColor.Green;
                    blip.IsShortRange = true;
                    blip.Name = "Pacific Standard Public Deposit Bank";
                }
            }
            // Caps the wanted level at 0 from load onward. Case 5 raises the cap when a guard
            // dies, and case 140 and the death branch set it back to 0.
            Function.Call(Hash.SET_MAX_WANTED_LEVEL, 0);
            Tick += onTick;
            KeyDown += onKeyDown;
        }

        /// <summary>
        /// Called once per frame. It checks the start prompt, the success message, the active stage
        /// and death, then the cart grab and the hack minigame, in that order. Script.Wait calls
        /// and the loading loops inside it pause this script until they return, while the game
        /// itself keeps running.
        /// </summary>
        private void onTick(object sender, EventArgs e)
        {
            if (!active)
            {
                // Start prompt: within 5 metres of the entrance, either control held starts stage
                // 0.
                if (Game.Player.Character.Position.DistanceTo(new Vector3(235.1483f, 216.8433f, 106.2867f)) < 5f)
                {
                    DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin the robbery.");
                    bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 75);
                    bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 51);
                    if (keyboard || pad)
                    {
                        RobberyIndex = 0;
                        active = true;

                    }
                }
            }

            switch (Passed_Index)//End Mission Stuff
            {
                case 0:
                    Scale = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, "MIDSIZED_MESSAGE");
                    // Waits 1.5 s after requesting the movie before trying to show it; case 1 also
                    // waits for the movie to report loaded.
                    time = Game.GameTime + 1500;
                    Passed_Index = 1;
                    break;
                case 1:
                    if (Game.GameTime > time)
                    {
                        if (Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, Scale))
                        {
                            Function.Call(Hash.ANIMPOSTFX_PLAY, "SuccessNeutral", 8500, false);
                            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                            Function.Call(Hash.PLAY_MISSION_COMPLETE_AUDIO, "MICHAEL_BIG_01");
                            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Scale, "SHOW_SHARD_MIDSIZED_MESSAGE");
                            Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
                            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "~g~HEIST SUCCESS");
                            Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                            // The payout happens here, one or more ticks after case 140 has ended
                            // the run. take is then zeroed so that no later pass can pay it again.
                            Game.Player.Money += take;
                            Function.Call(Hash.BEGIN_TEXT_COMMAND_SCALEFORM_STRING, "STRING");
                            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, "Money earned  $" + take);
                            Function.Call(Hash.END_TEXT_COMMAND_SCALEFORM_STRING);
                            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                            DelDuffel();
                            take = 0;
                            time = Game.GameTime + 10000;
                            Passed_Index = 2;
                        }

                    }
                    break;
                case 2:
                    take = 0;
                    if (Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, Scale))//Start Scaleform after loading
                    {
                        if (Game.GameTime <= time)
                        {
                            Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, Scale, 255, 255, 255, 255);
                        }
                        else
                        {
                            // The anim-out method is sent only once because time -= 100 moves the
                            // window. With time = T and a frame at T+30, the call is sent and time
                            // becomes T−100. On the next frame GameTime < T fails, so the else
                            // branch draws until T−100+2000 = T+1900, and then case 3 runs.
                            if (Game.GameTime < time + 100)
                            {
                                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Scale, "SHARD_ANIM_OUT");
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 1);
                                Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT, 0.33f);
                                Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                                time -= 100;
                            }
                            else
                            {
                                if (Game.GameTime < time + 2000)
                                {
                                    Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, Scale, 255, 255, 255, 255);
                                }
                                else
                                {
                                    Passed_Index = 3;
                                }
                            }
                        }
                    }
                    break;
                case 3:
                    // Releases the movie and returns to idle, so the next success request loads it
                    // afresh.
                    Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, new OutputArgument(Scale));
                    Passed_Index = -1;
                    break;
            }

            if (active)
            {
                // While the hack stage has set minigameIndex, two game controls are disabled on
                // every tick.
                if (minigameIndex >= 0)
                {
                    Function.Call(Hash.DISABLE_CONTROL_ACTION, 2, 27, true);
                    Function.Call(Hash.DISABLE_CONTROL_ACTION, 2, 19, true);
                }
                if (RobberyIndex > -1 || RobberyIndex <= 130)
                {
                    Function.Call(Hash.DISABLE_CONTROL_ACTION, 2, 27, true);
                    Function.Call(Hash.DISABLE_CONTROL_ACTION, 2, 19, true);
                }
                // From stage 110 onward the take counter is drawn in the bottom-right corner every
                // tick, including during the escape.
                if (RobberyIndex >= 110)
                {
                    drawSprite("timerbars", "all_black_bg", 0.890f, 0.970f, 0.210f, 0.040f);
                    drawText("TAKE", 0.880f, 0.961f, 0.3f, 255, 255, 255);
                    drawNumber(take, 0.915f, 0.952f, 0.48f, 114, 204, 114);
                }
                if (RobberyIndex >= 0)
                {
                    switch (RobberyIndex)
                    {
                        case 0:
                            {
                            // Sound IDs are retried with Wait(0) until the pool hands out a valid
                            // one. Case 140 and the death branch release them.
                            Checkpoint_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            while (Checkpoint_Sound == -1)
                            {
                                Script.Wait(0);
                                Checkpoint_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            }
                            Alarm_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            while (Alarm_Sound == -1)
                            {
                                Script.Wait(0);
                                Alarm_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            }

                            Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);

                            // Clears the lobby so that only script-spawned peds remain: every ped
                            // within 30 m of Centre except the player is deleted, along with props
                            // of one model within 20 m.
                            Ped[] nearbypeds = World.GetNearbyPeds(Centre, 30f);
                            if (nearbypeds.Length > 0)
                            {
                                foreach (Ped ped in nearbypeds)
                                {
                                    if (ped != null)
                                    {
                                        if (ped != Game.Player.Character)
                                        {
                                            ped.Delete();
                                        }
                                    }
                                }
                            }
                            Prop[] nearbyprops = World.GetNearbyProps(Centre, 20f);
                            if (nearbyprops.Length > 0)
                            {
                                foreach (Prop prop in nearbyprops)
                                {
                                    if (prop != null)
                                    {
                                        if (prop.Model == 589738836)
                                        {
                                            prop.Delete();
                                        }
                                    }
                                }
                            }

                            // One teller per TellerLocations entry, all facing heading 157 and
                            // running a clipboard scenario. A model that is not in the image or is
                            // invalid is skipped silently; otherwise the loop waits in 50 ms steps
                            // until the model loads.
                            for (int da = 0; da < TellerLocations.Count; da++)
                            {
                                string model30 = "a_m_y_business_02";
                                Model model3 = new Model(model30);
                                model3.Request(250);
                                if (model3.IsInCdImage && model3.IsValid)
                                {
                                    while (!model3.IsLoaded) Script.Wait(50);

                                    Ped teller = World.CreatePed(model3, TellerLocations[da], 157);
                                    teller.CanBeTargetted = false;
                                    teller.IsPersistent = true;
                                    teller.RandomizeOutfit();
                                    Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, teller, "WORLD_HUMAN_CLIPBOARD", TellerLocations[da].X, TellerLocations[da].Y, TellerLocations[da].Z, 157f, -1, 0, 1);
                                    Tellers.Add(teller);
                                }
                            }

                            // Each hostage spot gets a model picked by a random number and stands
                            // in an impatient scenario until case 5 makes everyone cower.
                            for (int da = 0; da < HostageLocations.Count; da++)
                            {
                                int rando = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 1, 7);
                                string model30 = "a_m_y_stbla_01";
                                switch (rando)
                                {
                                    case 1:
                                        model30 = "a_m_y_stbla_01";
                                        break;
                                    case 2:
                                        model30 = "a_m_y_stbla_02";
                                        break;
                                    case 3:
                                        model30 = "a_f_y_tourist_01";
                                        break;
                                    case 4:
                                        model30 = "a_f_y_tourist_02";
                                        break;
                                    case 5:
                                        model30 = "a_m_m_stlat_02";
                                        break;
                                    case 6:
                                        model30 = "a_m_y_genstreet_01";
                                        break;
                                    case 7:
                                        model30 = "a_f_y_business_03";
                                        break;
                                }
                                Model model2 = new Model(model30);
                                model2.Request(250);
                                if (model2.IsInCdImage && model2.IsValid)
                                {
                                    while (!model2.IsLoaded) Script.Wait(50);

                                    Ped hostage = World.CreatePed(model2, HostageLocations[da], 0f);
                                    hostage.CanBeTargetted = false;
                                    hostage.IsPersistent = true;
                                    hostage.RandomizeOutfit();
                                    Function.Call(Hash.TASK_START_SCENARIO_AT_POSITION, hostage, "PROP_HUMAN_STAND_IMPATIENT", hostage.Position.X, hostage.Position.Y, hostage.Position.Z, 0f, -1, 0, 0);
                                    Hostages.Add(hostage);
                                }
                            }
                            
                            // Clears any wanted level caused by the sweep; the cap set in the
                            // constructor is still 0 at this point.
                            Game.Player.WantedLevel = 0;
                            UI.ShowSubtitle("Take out the bank ~r~security guards.", 10000);
                            // The bank's own gates, matched within 10 m by two model names and two
                            // raw hashes, are deleted and replaced by frozen prop copies (door and
                            // door2), which later stages rotate open.
                            Model gatemodel = new Model("v_ilev_bk_gate");
                            Model gatemodel2 = new Model("v_ilev_bk_gate2");
                            Prop[] gates = World.GetNearbyProps(new Vector3(256.3116f, 220.6579f, 106.4296f), 10f);
                            if (gates.Count() > 0)
                            {
                                for (int ji = 0; ji < gates.Count(); ji++)
                                {
                                    if (gates[ji].Model == gatemodel.Hash || gates[ji].Model == gatemodel2.Hash || gates[ji].Model == -222270721 || gates[ji].Model == 746855201)
                                    {
                                        gates[ji].Delete();
                                        gates[ji].MarkAsNoLongerNeeded();
                                    }
                                }
                            }

                            Model gatemodel3 = new Model("hei_v_ilev_bk_gate_pris");
                            gatemodel3.Request(250);
                            if (gatemodel3.IsInCdImage && gatemodel3.IsValid)
                            {
                                while (!gatemodel3.IsLoaded) Script.Wait(50);
                                door = World.CreateProp(gatemodel3, new Vector3(256.3116f, 220.6579f, 105.2835f), new Vector3(0f, 0f, -20f), true, false);
                                door.FreezePosition = true;
                            }

                            Model gatemodel4 = new Model("hei_v_ilev_bk_gate2_pris");
                            gatemodel4.Request(250);
                            if (gatemodel4.IsInCdImage && gatemodel4.IsValid)
                            {
                                while (!gatemodel4.IsLoaded) Script.Wait(50);
                                door2 = World.CreateProp(gatemodel4, new Vector3(262.1981f, 222.5188f, 105.2835f), new Vector3(0f, 0f, -110f), true, false);
                                door2.FreezePosition = true;
                            }
                            // Both guards join a relationship group that hates the player's group.
                            // Hearing 0 and a 4 m seeing range mean the player must come close
                            // before they react. The red blips show a vision cone for each guard.
                            Model model = new Model(PedHash.Security01SMM);
                            model.Request(250);
                            if (model.IsInCdImage && model.IsValid)
                            {
                                while (!model.IsLoaded) Script.Wait(50);

                                Guard1 = World.CreatePed(PedHash.Security01SMM, new Vector3(238.9266f, 223.5900f, 105.3114f), 250f);
                                World.AddRelationshipGroup("PACSTAND_GUARD");
                                World.SetRelationshipBetweenGroups(Relationship.Hate, Game.GenerateHash("PACSTAND_GUARD"), Game.Player.Character.RelationshipGroup);
                                Guard1.RelationshipGroup = Game.GenerateHash("PACSTAND_GUARD");
                                Guard1.Weapons.Give(WeaponHash.Pistol, 100, false, true);
                                Function.Call(Hash.SET_PED_HEARING_RANGE, Guard1, 0f);
                                Function.Call(Hash.SET_PED_SEEING_RANGE, Guard1, 4f);
                                Guard1.AddBlip();
                                Guard1.CurrentBlip.Sprite = (BlipSprite)270;
                                Guard1.CurrentBlip.Color = BlipColor.Red;
                                Guard1.CurrentBlip.Scale = 0.70f;
                                Guard1.CurrentBlip.IsShortRange = true;
                                Function.Call(Hash.SET_BLIP_SHOW_CONE, Guard1.CurrentBlip.Handle, true);
                                Function.Call(Hash.SET_PED_ALERTNESS, Guard1, 0);
                                Function.Call((Hash)0x112942C6E708F70B, Guard1, 100f, 20);
                                Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, Guard1, "WORLD_HUMAN_GUARD_STAND", 0, false);

                                Guard2 = World.CreatePed(PedHash.Security01SMM, new Vector3(243.4593f, 214.8712f, 105.2869f), 332f);
                                Guard2.RelationshipGroup = Game.GenerateHash("PACSTAND_GUARD");

                                Guard2.Weapons.Give(WeaponHash.Pistol, 100, false, true);
                                Function.Call(Hash.SET_PED_HEARING_RANGE, Guard2, 0f);
                                Function.Call(Hash.SET_PED_SEEING_RANGE, Guard2, 4f);
                                Guard2.AddBlip();
                                Guard2.CurrentBlip.Sprite = (BlipSprite)270;
                                Guard2.CurrentBlip.Color = BlipColor.Red;
                                Guard2.CurrentBlip.Scale = 0.70f;
                                Guard2.CurrentBlip.IsShortRange = true;
                                Function.Call(Hash.SET_BLIP_SHOW_CONE, Guard2.CurrentBlip.Handle, true);
                                Function.Call(Hash.SET_PED_ALERTNESS, Guard2, 0);
                                Function.Call((Hash)0x112942C6E708F70B, Guard2, 100f, 20);
                                Function.Call(Hash.TASK_START_SCENARIO_IN_PLACE, Guard2, "WORLD_HUMAN_GUARD_STAND", 0, false);
                            }

                            // Requests the alarm bank and takes a fresh sound ID for the alarm
                            // that case 5 plays.
                            Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "Alarms", 0, -1);
                            Function.Call(Hash.RELEASE_SOUND_ID, Alarm_Sound);
                            Alarm_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                            // Each cart gets its own scene with the disappear animation set to a
                            // random starting phase and rate 0, so the cart shows a partly emptied
                            // state and stays still until grabbing. RobberyIndex moves on only
                            // inside the branch where the cart model loaded.
                            if (old)
                            {
                                grabProp = "hei_prop_heist_cash_pile";
                                Model cart11 = new Model("hei_prop_hei_cash_trolly_01");
                                cart11.Request(250);
                                if (cart11.IsInCdImage && cart11.IsValid)
                                {
                                    while (!cart11.IsLoaded) Script.Wait(50);
                                    cart1 = World.CreateProp(cart11, cart1Pos, cart1Rot, true, false);
                                    cart1.Position = cart1Pos;
                                    cart1.FreezePosition = true;

                                    Random random22 = new Random();
                                    int strpos22 = random22.Next(startingphasevalues.Count);
                                    startingphase = startingphasevalues[strpos22];
                                    cart1phase = startingphase;
                                    scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z,
                                            0f, 0f, cart1.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, startingphase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0f);
                                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart1);
                                    cashblip = true;

                                    cart2 = World.CreateProp(cart11, cart2Pos, cart2Rot, true, false);
                                    cart2.Position = cart2Pos;
                                    cart2.FreezePosition = true;
                                    strpos22 = random22.Next(startingphasevalues.Count);
                                    startingphase = startingphasevalues[strpos22];
                                    cart2phase = startingphase;
                                    scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z,
                                            0f, 0f, cart2.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, startingphase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0f);
                                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart2);

                                    pilevalue = cashstackvalue;
                                    valuable = "~g~cash.";
                                    RobberyIndex = 5;
                                }
                            }
                            if (!old)
                            {
                                // randnum runs from 1 to 20: the values 10 to 20 (11 of 20) give
                                // cash, and 1 to 9 (9 of 20) give gold.
                                Random random = new Random();
                                int randnum = random.Next(1, 21);
                                if (randnum >= 10)
                                {
                                    grabProp = "hei_prop_heist_cash_pile";
                                    Model cart11 = new Model("ch_prop_ch_cash_trolly_01c");
                                    cart11.Request(250);
                                    if (cart11.IsInCdImage && cart11.IsValid)
                                    {
                                        while (!cart11.IsLoaded) Script.Wait(50);
                                        cart1 = World.CreateProp(cart11, cart1Pos, cart1Rot, true, false);
                                        cart1.Position = cart1Pos;
                                        cart1.FreezePosition = true;

                                        Random random22 = new Random();
                                        int strpos22 = random22.Next(startingphasevalues.Count);
                                        startingphase = startingphasevalues[strpos22];
                                        cart1phase = startingphase;
                                        scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z,
                                                0f, 0f, cart1.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, startingphase);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0f);
                                        Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart1);
                                        cashblip = true;

                                        cart2 = World.CreateProp(cart11, cart2Pos, cart2Rot, true, false);
                                        cart2.Position = cart2Pos;
                                        cart2.FreezePosition = true;
                                        strpos22 = random22.Next(startingphasevalues.Count);
                                        startingphase = startingphasevalues[strpos22];
                                        cart2phase = startingphase;
                                        scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z,
                                                0f, 0f, cart2.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, startingphase);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0f);
                                        Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart2);

                                        pilevalue = cashstackvalue;
                                        valuable = "~g~cash.";
                                        RobberyIndex = 5;
                                    }
                                }
                                if (randnum < 10)
                                {
                                    grabProp = "ch_prop_gold_bar_01a";
                                    Model cart = new Model("ch_prop_gold_trolly_01c");
                                    cart.Request(250);
                                    if (cart.IsInCdImage && cart.IsValid)
                                    {
                                        while (!cart.IsLoaded) Script.Wait(50);
                                        cart1 = World.CreateProp(cart, cart1Pos, cart1Rot, true, false);
                                        cart1.Position = cart1Pos;
                                        cart1.FreezePosition = true;

                                        Random random22 = new Random();
                                        int strpos22 = random22.Next(startingphasevaluesgold.Count);
                                        startingphase = startingphasevaluesgold[strpos22];
                                        cart1phase = startingphase;
                                        scenegrabbing04 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z,
                                                0f, 0f, cart1.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing04, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing04, cart1phase);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing04, 0f);
                                        Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart1);
                                        // Gold carts clear cashblip, so case 100 uses the other
                                        // blip sprite and colour for them.
                                        cashblip = false;

                                        cart2 = World.CreateProp(cart, cart2Pos, cart2Rot, true, false);
                                        cart2.Position = cart2Pos;
                                        cart2.FreezePosition = true;
                                        strpos22 = random22.Next(startingphasevalues.Count);
                                        startingphase = startingphasevalues[strpos22];
                                        cart2phase = startingphase;
                                        scenegrabbing05 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z,
                                                0f, 0f, cart2.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing05, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing05, cart2phase);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing05, 0f);
                                        Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart2);

                                        valuable = "~y~gold.";
                                        pilevalue = goldbarvalue;
                                        RobberyIndex = 5;
                                    }
                                }
                            }
                            break;
                            }
                            #region Case5
                        case 5:
                            

                            // The first guard death ends the quiet phase: that guard's blip is
                            // removed, any wanted level is cleared, and the cap is raised to the
                            // configured level so the player can now become wanted.
                            if (!Guard1.IsAlive)
                            {
                                if (Guard1.CurrentBlip != null)
                                {
                                    Guard1.CurrentBlip.Remove();
                                    Game.Player.WantedLevel = 0;
                                    Function.Call(Hash.SET_MAX_WANTED_LEVEL, wantedlevel);
                                }
                                if (cowerhostages == false)
                                {
                                    for (int i = 0; i < Hostages.Count; i++)
                                    {
                                        Hostages[i].Task.ClearAllImmediately();
                                        Hostages[i].Task.Cower(-1);

                                    }
                                    for (int i = 0; i < Tellers.Count; i++)
                                    {
                                        Tellers[i].Task.ClearAllImmediately();
                                        Tellers[i].Task.Cower(-1);

                                    }
                                    cowerhostages = true;
                                }
                            }
                            if (!Guard2.IsAlive)
                            {
                                if (Guard2.CurrentBlip != null)
                                {
                                    Guard2.CurrentBlip.Remove();
                                    Game.Player.WantedLevel = 0;
                                    Function.Call(Hash.SET_MAX_WANTED_LEVEL, wantedlevel);
                                }
                                if (cowerhostages == false)
                                {
                                    for (int i = 0; i < Hostages.Count; i++)
                                    {
                                        Hostages[i].Task.ClearAllImmediately();
                                        Hostages[i].Task.Cower(-1);

                                    }
                                    for (int i = 0; i < Tellers.Count; i++)
                                    {
                                        Tellers[i].Task.ClearAllImmediately();
                                        Tellers[i].Task.Cower(-1);

                                    }
                                    cowerhostages = true;
                                }
                            }
                            // Both guards are dead: a short sound, a 2 s pause, then a cutscene
                            // stopped after 2.9 s. The thermal-charge dictionary is loaded now
                            // because case 10's PLAY_ENTITY_ANIM passes that name directly instead
                            // of going through LoadDict.
                            if (!Guard1.IsAlive && !Guard2.IsAlive)
                            {
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                Script.Wait(1000);
                                Script.Wait(1000);

                                Function.Call(Hash.REQUEST_CUTSCENE, "mph_pac_fin_mcs2", 8);
                                Function.Call(Hash.START_CUTSCENE, 0);
                                Script.Wait(2900);
                                Function.Call(Hash.STOP_CUTSCENE, 0);
                                Function.Call(Hash.REMOVE_CUTSCENE);
                                LoadDict("anim@heists@ornate_bank@thermal_charge");

                                // The alarm keeps ringing until case 140 or the death branch stops
                                // it.
                                Function.Call(Hash.PLAY_SOUND_FROM_COORD, Alarm_Sound, "Burglar_Bell", Centre.X, Centre.Y, Centre.Z,
                                            "Generic_Alarms", false, 0, false);
                                door.AddBlip();
                                door.CurrentBlip.Color = BlipColor.Green;
                                door.CurrentBlip.IsShortRange = true;
                                door.CurrentBlip.Scale = 0.80f;

                                RobberyIndex = 10;
                            }
                            break;
                        #endregion
                        #region Case10
                        case 10:
                            // The wanted level is forced to 0 on every tick of this stage and of
                            // several later ones, so the player stays clear while working on the
                            // gates.
                            Game.Player.WantedLevel = 0;
                            UI.ShowSubtitle("Place a thermal charge on the ~g~teller's gate.", 10000);
                            // Placing a charge pauses this tick for about 11.7 s in waits (1.5 + 2
                            // + 3.2 + 5 s) plus asset loading. The order matters: StartDoorMelting
                            // sets _currentThermalPos, and bagProp must exist before
                            // CreateDoorMeltingScene plays the bag animation on it.
                            if (Game.Player.Character.Position.DistanceTo(groundfirstdoor) < 1.4f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to place the thermal charge.");

                                bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 75);
                                bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 51);
                                if (keyboard || pad)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                    door.CurrentBlip.Remove();
                                    UI.ShowSubtitle("Wait for the ~g~gate~w~ to come open.", 10000);
                                    // The walk to the charge spot is a queued task, so it runs
                                    // during the waits that follow while this code goes on.
                                    StartDoorMelting(_thermalCharge1Pos, new Vector3(0f, 1f, 0f));
                                    Script.Wait(1500);
                                    DelDuffel();
                                    Model model = new Model("hei_p_m_bag_var22_arm_s");
                                    model.Request(10000);
                                    bagProp = World.CreateProp(model, Game.Player.Character.Position, false, false);
                                    bagProp.FreezePosition = true;
                                    bagProp.HasCollision = false;
                                    bagProp.IsInvincible = true;
                                    model.MarkAsNoLongerNeeded();

                                    Model model2 = new Model("hei_prop_heist_thermite_flash");
                                    model2.Request(10000);
                                    _thermiteProp = World.CreateProp(model2, Game.Player.Character.Position, false, false);
                                    _thermiteProp.FreezePosition = true;
                                    _thermiteProp.HasCollision = false;
                                    _thermiteProp.IsInvincible = true;
                                    _thermiteProp.Rotation = new Vector3(90f, 0f, 0f);

                                    model2.MarkAsNoLongerNeeded();

                                    // The charge is attached to the right-hand bone, hidden for
                                    // the first 2 s of the scene and then shown.
                                    Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, _thermiteProp, Game.Player.Character,
                                        Game.Player.Character.GetBoneIndex(Bone.PH_R_Hand), 0.0f, 0.0f, 0f, -90.0f, 0f, 0f, 0, 0, 0, 0, 2, 1);

                                    Function.Call(Hash.PLAY_ENTITY_ANIM, _thermiteProp, "bomb_thermal_charge", "anim@heists@ornate_bank@thermal_charge",
                                        1000.0, 1, 1, 1, 0, 0);

                                    _thermiteSceneId = CreateDoorMeltingScene(Game.Player.Character, _currentThermalPos);

                                    _thermiteProp.IsVisible = false;
                                    Script.Wait(2000);
                                    _thermiteProp.IsVisible = true;
                                    Script.Wait(3200);
                                    // Both particle assets are requested until pat_heist reports
                                    // loaded, and the looped burn effect is then started from
                                    // pat_heist on the charge prop.
                                    while (!Function.Call<bool>((Hash.HAS_NAMED_PTFX_ASSET_LOADED), ("pat_heist")))
                                    {
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("pat_heist"));
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("scr_ornate_heist"));
                                        Script.Yield();
                                    }
                                    Function.Call(Hash.USE_PARTICLE_FX_ASSET, ("pat_heist"));
                                    _thermalFxHandle = Function.Call<int>(Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY, "scr_heist_ornate_thermal_burn_patch", _thermiteProp, 0, 1.0f, 0, 0, 0, 0, 1065353216, 0, 0, 0);
                                    Script.Wait(5000);
                                    UI.ShowSubtitle("");
                                    Game.Player.Character.Task.ClearAll();
                                    RobberyIndex = 11;
                                }
                            }
                            break;
                        #endregion 
                        #region Case11
                        case 11:
                            Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS");
                            // The lock-break sound is placed at the charge prop, so it must play
                            // before the prop is deleted below. Rotating door to 85 degrees is
                            // what opens the first gate.
                            Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "Gate_Lock_Break", _thermiteProp.Position.X, _thermiteProp.Position.Y, _thermiteProp.Position.Z,
                                                "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS", 1, 30, 0);
                            Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, _thermalFxHandle, false);
                            Game.Player.Character.Task.ClearAll();
                            bagProp.Delete();
                            _thermiteProp.Delete();
                            door.Rotation = new Vector3(0f, 0f, 85f);
                            AddDuffel();
                            Game.Player.WantedLevel = 0;
                            // The second gate's blip marks the target for case 15.
                            door2.AddBlip();
                            door2.CurrentBlip.Color = BlipColor.Green;
                            door2.CurrentBlip.IsShortRange = true;
                            door2.CurrentBlip.Scale = 0.80f;
                            UI.ShowSubtitle("Place a thermal charge on the ~g~gate.", 10000);
                            RobberyIndex = 15;
                            break;
                        #endregion
                        #region Case15
                        case 15:
                            Game.Player.WantedLevel = 0;
                            if (Game.Player.Character.Position.DistanceTo(groundseconddoor) < 1.4f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to place the thermal charge.");

                                bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 75);
                                bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 51);
                                if (keyboard || pad)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                    door2.CurrentBlip.Remove();
                                    UI.ShowSubtitle("Wait for the ~g~gate~w~ to come open.", 10000);
                                    // Same sequence as case 10, except there is no 1.5 s wait
                                    // after StartDoorMelting, so the worn bag is hidden straight
                                    // away and the waits total about 10.2 s.
                                    StartDoorMelting(_thermalCharge2Pos, new Vector3(0f, 1f, 0f));
                                    DelDuffel();

                                    Model model = new Model("hei_p_m_bag_var22_arm_s");
                                    model.Request(10000);
                                    bagProp = World.CreateProp(model, Game.Player.Character.Position, false, false);
                                    bagProp.FreezePosition = true;
                                    bagProp.HasCollision = false;
                                    bagProp.IsInvincible = true;
                                    model.MarkAsNoLongerNeeded();

                                    Model model2 = new Model("hei_prop_heist_thermite_flash");
                                    model2.Request(10000);
                                    _thermiteProp = World.CreateProp(model2, Game.Player.Character.Position, false, false);
                                    _thermiteProp.FreezePosition = true;
                                    _thermiteProp.HasCollision = false;
                                    _thermiteProp.IsInvincible = true;
                                    model2.MarkAsNoLongerNeeded();

                                    Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, _thermiteProp, Game.Player.Character,
                                        Game.Player.Character.GetBoneIndex(Bone.PH_R_Hand), 0.0f, 0.0f, 0f, -90.0f, 0f, 0f, 0, 0, 0, 0, 2, 1);

                                    Function.Call(Hash.PLAY_ENTITY_ANIM, _thermiteProp, "bomb_thermal_charge", LoadDict("anim@heists@ornate_bank@thermal_charge"),
                                        1000.0, 1, 1, 1, 0, 0);

                                    _thermiteSceneId = CreateDoorMeltingScene(Game.Player.Character, _currentThermalPos);

                                    _thermiteProp.IsVisible = false;
                                    Script.Wait(2000);
                                    _thermiteProp.IsVisible = true;
                                    Script.Wait(3200);
                                    while (!Function.Call<bool>((Hash.HAS_NAMED_PTFX_ASSET_LOADED), ("pat_heist")))
                                    {
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("pat_heist"));
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("scr_ornate_heist"));
                                        Script.Yield();
                                    }
                                    Function.Call(Hash.USE_PARTICLE_FX_ASSET, ("pat_heist"));
                                    _thermalFxHandle = Function.Call<int>(Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY, "scr_heist_ornate_thermal_burn_patch", _thermiteProp, 0, 1.0f, 0, 0, 0, 0, 1065353216, 0, 0, 0);
                                    Script.Wait(5000);
                                    UI.ShowSubtitle("");
                                    Game.Player.Character.Task.ClearAll();
                                    RobberyIndex = 16;
                                }
                            }
                            break;
                        #endregion
                        #region Case16
                        case 16:
                            Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS");
                            Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "Gate_Lock_Break", _thermiteProp.Position.X, _thermiteProp.Position.Y, _thermiteProp.Position.Z,
                                                "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS", 1, 30, 0);
                            Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, _thermalFxHandle, false);
                            Game.Player.Character.Task.ClearAll();
                            bagProp.Delete();
                            _thermiteProp.Delete();
                            // Setting the yaw to −1 swings the second gate open from its spawn yaw
                            // of −110. No blip is added here; the next target is the hack marker.
                            door2.Rotation = new Vector3(0f, 0f, -1f);
                            AddDuffel();
                            Game.Player.WantedLevel = 0;
                            RobberyIndex = 20;
                            break;
                        #endregion
                        #region Case20
                        case 20:
                            UI.ShowSubtitle("Hack the ~b~control panel ~w~for the bank vault.");
                            // The marker is redrawn at groundHack on every tick of this stage.
                            World.DrawMarker(MarkerType.VerticalCylinder, groundHack, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.FromArgb(0, 147, 255), false, true, 2, false, string.Empty, string.Empty, false);
                            if (Game.Player.Character.Position.DistanceTo(groundHack) < 1.6f)
                            {
                                DisplayHelpTextThisFrame("~INPUT_CONTEXT~ to begin the hack.");
                                bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 75);
                                bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 51);
                                if (keyboard || pad)
                                {
                                    Game.Player.WantedLevel = 0;
                                    // Switches the player to unarmed so that nothing is held
                                    // during the hack animations.
                                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                                    RobberyIndex = 30;
                                }
                            }
                            break;
                        #endregion 
                        #region Case30
                        case 30:
                            {
                            Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                            // Spawns the three props that the hack scenes animate: bag, laptop
                            // (kept in _thermiteProp) and card. All start frozen at the player's
                            // position with no collision; CreateBlockingHackingScene then plays
                            // their parts.
                            Model model3 = new Model("hei_p_m_bag_var22_arm_s");
                            model3.Request(250);
                            bagProp = World.CreateProp(model3, Game.Player.Character.Position, false, false);
                            bagProp.FreezePosition = true;
                            bagProp.HasCollision = false;
                            bagProp.IsInvincible = true;

                            Model model2 = new Model("hei_prop_hst_laptop");
                            model2.Request(10000);
                            _thermiteProp = World.CreateProp(model2, Game.Player.Character.Position, false, false);
                            _thermiteProp.FreezePosition = true;
                            _thermiteProp.HasCollision = false;
                            _thermiteProp.IsInvincible = true;
                            model2.MarkAsNoLongerNeeded();

                            Model model4 = new Model("hei_prop_heist_card_hack_02");
                            model4.Request(10000);
                            _card = World.CreateProp(model4, Game.Player.Character.Position, false, false);
                            _card.FreezePosition = true;
                            _card.HasCollision = false;
                            _card.IsInvincible = true;
                            model4.MarkAsNoLongerNeeded();

                            Game.Player.WantedLevel = 0;
                            RobberyIndex = 40;
                            break;
                            }
                        #endregion
                        #region Case40
                        case 40:
                            // Hides the worn bag and then pauses until the enter animation
                            // finishes. The bag, laptop and card made in case 30 must still exist
                            // here.
                            DelDuffel();
                            CreateBlockingHackingScene("enter");
                            RobberyIndex = 50;
                            break;
                        #endregion
                        #region Case50
                        case 50:
                            // Resets every bar before the minigame starts, so a second run begins
                            // with all bars unlocked. Minigame case 15 repeats the Moving and Y
                            // reset.
                            column1 = false;
                            column2 = false;
                            column3 = false;
                            column4 = false;
                            column5 = false;
                            column6 = false;
                            column7 = false;
                            column8 = false;

                            spriteInfos[0].Moving = true;
                            spriteInfos[1].Moving = true;
                            spriteInfos[2].Moving = true;
                            spriteInfos[3].Moving = true;
                            spriteInfos[4].Moving = true;
                            spriteInfos[5].Moving = true;
                            spriteInfos[6].Moving = true;
                            spriteInfos[7].Moving = true;

                            spriteDatas[0].Y = 0.4000000059604645;
                            spriteDatas[1].Y = 0.4000000059604645;
                            spriteDatas[2].Y = 0.4000000059604645;
                            spriteDatas[3].Y = 0.4000000059604645;
                            spriteDatas[4].Y = 0.4000000059604645;
                            spriteDatas[5].Y = 0.4000000059604645;
                            spriteDatas[6].Y = 0.4000000059604645;
                            spriteDatas[7].Y = 0.4000000059604645;

                            MovementSound = Function.Call<int>(Hash.GET_SOUND_ID);
                            while (MovementSound == -1)
                            {
                                Script.Wait(0);
                                MovementSound = Function.Call<int>(Hash.GET_SOUND_ID);
                            }

                            currentbar = 0;

                            minigameActive = true;
                            // Starting at 15 leaves the texture request to drawSprite, which
                            // requests hackingNG every time it draws DHMain in case 20.
                            minigameIndex = 15;
                            firsttimevault = false;
                            _vaultRot.Z = 0f;
                            RobberyIndex = 60;
                            break;
                        #endregion
                        #region Case60
                        case 60:
                            // Waits for the minigame to clear minigameActive. The exit scene runs
                            // before the props are deleted because it animates them, and nulling
                            // the fields afterwards makes the death branch's null checks skip
                            // them.
                            if (minigameActive == false)
                            {
                                Function.Call(Hash.REQUEST_AMBIENT_AUDIO_BANK, "vault_door", 0, -1);
                                CreateBlockingHackingScene("exit");
                                AddDuffel();
                                Vault_Sound = Function.Call<int>(Hash.GET_SOUND_ID);
                                bagProp.Delete();
                                _thermiteProp.Delete();
                                bagProp = null;
                                _thermiteProp = null;
                                _card.Delete();
                                _card = null;
                                Game.Player.Character.Task.ClearAll();
                                // The vault door is an existing world prop, found by model within
                                // 2 m of the vault point. rotaz starts from its current yaw, so
                                // case 70 turns it from wherever it stands.
                                Prop[] propss = World.GetNearbyProps(new Vector3(255.2283f, 223.9760f, 102.3932f), 2f);
                                if (propss.Count() > 0)
                                {
                                    for (int ji = 0; ji < propss.Count(); ji++)
                                    {
                                        if (propss[ji].Model == 961976194)
                                        {
                                            VaultDoor = propss[ji];
                                            rotaz = VaultDoor.Rotation.Z;
                                        }
                                    }
                                }
                                UI.ShowSubtitle("", 10000);
                                // Gate props by the third charge spot are blipped and frozen until
                                // case 100 unfreezes them.
                                Prop[] propss2 = World.GetNearbyProps(new Vector3(251.8576f, 221.0655f, 101.8324f), 2f);
                                if (propss2.Count() > 0)
                                {
                                    for (int ji = 0; ji < propss2.Count(); ji++)
                                    {
                                        if (propss2[ji].Model == 1655182495 || propss2[ji].Model == -1508355822)
                                        {
                                            propss2[ji].AddBlip();
                                            propss2[ji].CurrentBlip.Color = BlipColor.Green;
                                            propss2[ji].CurrentBlip.IsShortRange = true;
                                            propss2[ji].CurrentBlip.Scale = 0.80f;
                                            propss2[ji].FreezePosition = true;
                                        }
                                    }
                                }

                                Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "vault_unlock", _vaultPos.X, _vaultPos.Y, _vaultPos.Z,
                                                "dlc_heist_fleeca_bank_door_sounds", false, 0, false);
                                RobberyIndex = 70;
                            }
                            break;
                        #endregion
                        #region Case70
                        case 70:
                            UI.ShowSubtitle("Wait for the vault to open.");
                            // The vault door turns 0.65 degrees per tick until it is at 10 degrees
                            // or below, then it is snapped to 9.3. From 160
                            // degrees that takes about 231 ticks.
                            if (VaultDoor.Rotation.Z > 10f)
                            {
                                rotaz -= 0.65f;
                                VaultDoor.Rotation = new Vector3(0f, 0f, rotaz);
                            }
                            if (VaultDoor.Rotation.Z <= 10f)
                            {
                                VaultDoor.Rotation = new Vector3(0f, 0f, 9.3f);
                                RobberyIndex = 90;
                            }
                                break;

                        #endregion
                        #region Case80
                        case 80:
                            break;
                        #endregion
                        #region Case90 
                        case 90:
                            Game.Player.WantedLevel = 0;
                            UI.ShowSubtitle("Place the remaining thermal charge on the ~g~vault gate.");
                            // The third charge runs the same paused sequence as case 15 (about
                            // 10.2 s of waits) at the vault gate spot.
                            if (Game.Player.Character.Position.DistanceTo(groundthirddoor) < 1.4f)
                            {
                                DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to place the thermal charge.");

                                bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 75);
                                bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 2, 51);
                                if (keyboard || pad)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                    StartDoorMelting(_thermalCharge3Pos, new Vector3(0f, 1f, 0f));
                                    DelDuffel();
                                    UI.ShowSubtitle("Wait for the ~g~gate~w~ to come open.", 10000);

                                    Model model = new Model("hei_p_m_bag_var22_arm_s");
                                    model.Request(10000);
                                    bagProp = World.CreateProp(model, Game.Player.Character.Position, false, false);
                                    bagProp.FreezePosition = true;
                                    bagProp.HasCollision = false;
                                    bagProp.IsInvincible = true;
                                    model.MarkAsNoLongerNeeded();

                                    Model model2 = new Model("hei_prop_heist_thermite_flash");
                                    model2.Request(10000);
                                    _thermiteProp = World.CreateProp(model2, Game.Player.Character.Position, false, false);
                                    _thermiteProp.FreezePosition = true;
                                    _thermiteProp.HasCollision = false;
                                    _thermiteProp.IsInvincible = true;
                                    model2.MarkAsNoLongerNeeded();

                                    Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, _thermiteProp, Game.Player.Character,
                                        Game.Player.Character.GetBoneIndex(Bone.PH_R_Hand), 0.0f, 0.0f, 0f, -90.0f, 0f, 0f, 0, 0, 0, 0, 2, 1);

                                    Function.Call(Hash.PLAY_ENTITY_ANIM, _thermiteProp, "bomb_thermal_charge", LoadDict("anim@heists@ornate_bank@thermal_charge"),
                                        1000.0, 1, 1, 1, 0, 0);

                                    _thermiteSceneId = CreateDoorMeltingScene(Game.Player.Character, _currentThermalPos);

                                    _thermiteProp.IsVisible = false;
                                    Script.Wait(2000);
                                    _thermiteProp.IsVisible = true;
                                    Script.Wait(3200);
                                    while (!Function.Call<bool>((Hash.HAS_NAMED_PTFX_ASSET_LOADED), ("pat_heist")))
                                    {
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("pat_heist"));
                                        Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, ("scr_ornate_heist"));
                                        Script.Yield();
                                    }
                                    Function.Call(Hash.USE_PARTICLE_FX_ASSET, ("pat_heist"));
                                    _thermalFxHandle = Function.Call<int>(Hash.START_NETWORKED_PARTICLE_FX_LOOPED_ON_ENTITY, "scr_heist_ornate_thermal_burn_patch", _thermiteProp, 0, 1.0f, 0, 0, 0, 0, 1065353216, 0, 0, 0);
                                    Script.Wait(5000);
                                    UI.ShowSubtitle("");
                                    Game.Player.Character.Task.ClearAll();
                                    RobberyIndex = 100;
                                }
                            }
                            break;
                        #endregion

                        #region Case100
                        case 100:
                            // After the third gate burns, the effect is stopped and the gate props
                            // are unfrozen so they can move. The cart scenes are then rebuilt at
                            // each cart's saved phase with rate 0, so both carts keep showing
                            // their starting fill.
                            fixvault = false;
                            Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS");
                            Function.Call(Hash.PLAY_SOUND_FROM_COORD, -1, "Gate_Lock_Break", _thermiteProp.Position.X, _thermiteProp.Position.Y, _thermiteProp.Position.Z,
                                                "DLC_HEISTS_ORNATE_BANK_FINALE_SOUNDS", 1, 30, 0);
                            Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, _thermalFxHandle, false);
                            Game.Player.Character.Task.ClearAll();

                            Prop[] nearbyprops3 = World.GetNearbyProps(new Vector3(251.8576f, 221.0655f, 101.8324f), 2f);
                            if (nearbyprops3.Count() > 0)
                            {
                                for (int ji = 0; ji < nearbyprops3.Count(); ji++)
                                {
                                    if (nearbyprops3[ji].Model == 1655182495 || nearbyprops3[ji].Model == -1508355822)
                                    {
                                        nearbyprops3[ji].CurrentBlip.Remove();
                                        nearbyprops3[ji].FreezePosition = false;
                                    }
                                }
                            }

                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart1.Position.X, cart1.Position.Y, cart1.Position.Z,
                                                    0f, 0f, cart1.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart1, scenegrabbing02, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, cart1phase);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0f);
                            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart1);
                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart2.Position.X, cart2.Position.Y, cart2.Position.Z,
                                                    0f, 0f, cart2.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart2, scenegrabbing02, "cart_cash_dissapear", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -4f, 1);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, cart2phase);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0f);
                            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart2);
                            // Cash carts get one blip style and gold carts another, both short
                            // range.
                            if (cashblip == true)
                            {
                                cart1.AddBlip();
                                cart1.CurrentBlip.Sprite = (BlipSprite)108;
                                cart1.CurrentBlip.Color = BlipColor.Green;
                                cart1.CurrentBlip.IsShortRange = true;
                                cart2.AddBlip();
                                cart2.CurrentBlip.Sprite = (BlipSprite)108;
                                cart2.CurrentBlip.Color = BlipColor.Green;
                                cart2.CurrentBlip.IsShortRange = true;
                            }
                            if (cashblip == false)
                            {
                                cart1.AddBlip();
                                cart1.CurrentBlip.Sprite = (BlipSprite)618;
                                cart1.CurrentBlip.Color = (BlipColor)66;
                                cart1.CurrentBlip.IsShortRange = true;
                                cart2.AddBlip();
                                cart2.CurrentBlip.Sprite = (BlipSprite)618;
                                cart2.CurrentBlip.Color = (BlipColor)66;
                                cart2.CurrentBlip.IsShortRange = true;
                            }
                            // The charge prop and the loose bag go, and the worn bag comes back
                            // before the looting prompt.
                            bagProp.Delete();
                            _thermiteProp.Delete();
                            AddDuffel();
                            RobberyIndex = 110;
                            break;
                        #endregion
                        #region Case110
                        case 110:
                            // Either cart can be taken first. This prompt uses a just-pressed
                            // check, unlike the held checks of the earlier prompts, so one press
                            // starts one grab.
                            UI.ShowSubtitle("Grab the " + valuable);
                            if (FirstCart == false)
                            {
                                if (Game.Player.Character.Position.DistanceTo(groundcart1) < 1.2f)
                                {
                                    DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin grabbing the " + valuable);

                                    bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, 75);
                                    bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, 51);
                                    if (keyboard == true || pad == true)
                                    {
                                        // Starting a grab hands control to the grab machine below:
                                        // cart points at the chosen prop, startingphase takes its
                                        // saved phase, and the stage waits in 120.
                                        cart1.CurrentBlip.Remove();
                                        Game.Player.WantedLevel = 0;
                                        DelDuffel();
                                        startingphase = cart1phase;
                                        Model model = new Model("hei_p_m_bag_var22_arm_s");
                                        model.Request(250);
                                        bagProp = World.CreateProp(model, Game.Player.Character.Position, false, false);
                                        bagProp.FreezePosition = true;
                                        bagProp.HasCollision = false;
                                        bagProp.IsInvincible = true;
                                        model.MarkAsNoLongerNeeded();

                                        cart = cart1;
                                        cashgrabbingactive = true;
                                        grabbingscene = 0;
                                        FirstCart = true;
                                        RobberyIndex = 120;
                                    }
                                }
                            }
                            if (SecondCart == false)
                            {
                                if (Game.Player.Character.Position.DistanceTo(groundcart2) < 1.2f)
                                {
                                    DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to begin grabbing the " + valuable);

                                    bool keyboard = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, 75);
                                    bool pad = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 2, 51);
                                    if (keyboard == true || pad == true)
                                    {
                                        cart2.CurrentBlip.Remove();
                                        Game.Player.WantedLevel = 0;
                                        DelDuffel();
                                        startingphase = cart2phase;
                                        Model model = new Model("hei_p_m_bag_var22_arm_s");
                                        model.Request(250);
                                        bagProp = World.CreateProp(model, Game.Player.Character.Position, false, false);
                                        bagProp.FreezePosition = true;
                                        bagProp.HasCollision = false;
                                        bagProp.IsInvincible = true;
                                        model.MarkAsNoLongerNeeded();

                                        cart = cart2;
                                        cashgrabbingactive = true;
                                        grabbingscene = 0;
                                        SecondCart = true;
                                        RobberyIndex = 120;
                                    }
                                }
                            }
                            // Ends the looting when both carts are done and the second cart's exit
                            // is still running (grabbingscene 40).
                            if (SecondCart == true && FirstCart == true && grabbingscene == 40)
                            {
                                if (cashProp != null)
                                {
                                    cashProp.Delete();
                                }
                                RobberyIndex = 130;
                            }
                            break;
                        #endregion

                        #region Case120
                        case 120:
                            UI.ShowSubtitle("Collect the " + valuable);
                            // For the second cart the first check sets 130, but the next if
                            // overwrites it with 110 in the same tick. The move to 130 is then
                            // made by case 110 on a later tick while grabbingscene is still 40.
                            if (SecondCart == true && FirstCart == true && grabbingscene == 40)
                            {
                                if (cashProp != null)
                                {
                                    cashProp.Delete();
                                }
                                RobberyIndex = 130;
                            }
                            if (grabbingscene == 40)
                            {
                                RobberyIndex = 110;
                            }
                            break;
                        #endregion
                        #region Case130
                        case 130:
                            // With the loot collected, the wanted level jumps to the configured
                            // value and is capped there. Reaching either of two exits (within 6 m)
                            // starts the police response.
                            Game.Player.WantedLevel = wantedlevel;
                            Function.Call(Hash.SET_MAX_WANTED_LEVEL, wantedlevel);

                            if (Game.Player.Character.Position.DistanceTo(new Vector3(235.1483f, 216.8433f, 106.2867f)) < 6f ||
                                    Game.Player.Character.Position.DistanceTo(new Vector3(260.9478f, 207.6684f, 105.3078f)) < 6f)
                            {
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                // The last driven vehicle, if there is one, is flagged as wanted.
                                // RequestModel waits until the Police3 model loads, so case 135
                                // can spawn the cars at once.
                                Vehicle currentveh = Function.Call<Vehicle>(Hash.GET_LAST_DRIVEN_VEHICLE);
                                if (currentveh != null)
                                {
                                    Function.Call(Hash.SET_VEHICLE_IS_WANTED, currentveh, true);
                                }
                                RequestModel(VehicleHash.Police3);
                                Function.Call(Hash.REQUEST_CUTSCENE, "mph_pac_fin_mcs1", 8);
                                Function.Call(Hash.START_CUTSCENE, 0);
                                Script.Wait(5000);
                                Function.Call(Hash.STOP_CUTSCENE, 0);
                                Function.Call(Hash.REMOVE_CUTSCENE);
                                Script.Wait(500);
                                RobberyIndex = 135;
                            }
                            // The subtitle is refreshed on every tick of this stage, including the
                            // tick that moves on to 135.
                            UI.ShowSubtitle("Leave the bank.", 15000);
                            break;
                        #endregion
                        #region Case135
                        case 135:
                            // Three cop cars and six armed cops are placed at fixed spots outside.
                            // The cars are kept in Cars for cleanup; the cops are handed back to
                            // the game at once and are not tracked.
                            for (int i = 0; i < CopCarLocations.Count; i++)
                            {
                                Vehicle copcar = World.CreateVehicle(VehicleHash.Police3, CopCarLocations[i], copcarheading);
                                Cars.Add(copcar);
                            }
                            for (int i = 0; i < CopLocations.Count; i++)
                            {
                                Ped cop = World.CreatePed(PedHash.Cop01SMY, CopLocations[i]);
                                cop.Weapons.Give(WeaponHash.Pistol, 100, false, true);
                                Function.Call(Hash.SET_PED_AS_COP, cop, true);
                                cop.MarkAsNoLongerNeeded();
                            }
                            cowerhostages = false;
                            RobberyIndex = 140;
                            break;

                        #endregion
                        #region Case140
                        case 140:
                            // The run ends when the player has lost the wanted level. Passed_Index
                            // 0 queues the success message, which pays take on a later tick, so
                            // take is not cleared here.
                            if (Game.Player.WantedLevel == 0)
                            {
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, Checkpoint_Sound, "CHECKPOINT_PERFECT", "HUD_MINI_GAME_SOUNDSET", 1);
                                Passed_Index = 0;
                                FirstCart = false;
                                SecondCart = false;
                                if (cart1 != null)
                                {
                                    cart1.Delete();
                                    cart1.MarkAsNoLongerNeeded();
                                }
                                if (cart2 != null)
                                {
                                    cart2.Delete();
                                    cart2.MarkAsNoLongerNeeded();
                                }
                                if (Guard1 != null)
                                {
                                    Guard1.Delete();
                                    Guard1.MarkAsNoLongerNeeded();
                                }
                                if (Guard2 != null)
                                {
                                    Guard2.Delete();
                                    Guard2.MarkAsNoLongerNeeded();
                                }
                                if (door != null)
                                {
                                    door.Delete();
                                    door.MarkAsNoLongerNeeded();
                                }
                                if (door2 != null)
                                {
                                    door2.Delete();
                                    door2.MarkAsNoLongerNeeded();
                                }
                                // Deletes every car, teller and hostage the run spawned, then
                                // empties the lists so the next run starts fresh.
                                for (int i = 0; i < Cars.Count; i++)
                                {
                                    Cars[i].Delete();
                                }
                                for (int i = 0; i < Tellers.Count; i++)
                                {
                                    Tellers[i].Delete();
                                }
                                for (int i = 0; i < Hostages.Count; i++)
                                {
                                    Hostages[i].Delete();
                                }
                                Cars.Clear();
                                Hostages.Clear();
                                Tellers.Clear();

                                Function.Call(Hash.STOP_SOUND, Alarm_Sound);
                                Function.Call(Hash.RELEASE_SOUND_ID, Alarm_Sound);
                                Function.Call(Hash.RELEASE_SOUND_ID, Checkpoint_Sound);
                                Function.Call(Hash.RELEASE_SOUND_ID, Vault_Sound);

                                // Resets the vault door of the model found in case 60, nearest
                                // _vaultPos, to locked with a ratio of 0.
                                Function.Call(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE, 961976194, _vaultPos.X, _vaultPos.Y, _vaultPos.Z, true, 0f, 0);
                                DelDuffel();
                                vaultopened = false;
                                firsttimevault = false;
                                // Puts the cap back to 0, the same as after load, so a new run
                                // starts with no police until a guard dies.
                                Function.Call(Hash.SET_MAX_WANTED_LEVEL, 0);
                                RobberyIndex = -1;
                                active = false;
                            }
                            break;
                        #endregion
                        default:
                            break;
                    }
                // Check if Player Died
                if (Game.Player.IsDead)
                {
                    // Waits for the death fade to begin, then polls every 4 s until the screen
                    // fades back in, so the cleanup runs after the respawn.
                    while (!Game.IsScreenFadedOut)
                    {
                        Script.Wait(10);
                    }
                    while (Game.IsScreenFadedOut)
                    {
                        Script.Wait(4000);
                    }
                    take = 0;
                    FirstCart = false;
                    SecondCart = false;
                    if (cart1 != null)
                    {
                        cart1.Delete();
                        cart1.MarkAsNoLongerNeeded();
                    }
                    if (cart2 != null)
                    {
                        cart2.Delete();
                        cart2.MarkAsNoLongerNeeded();
                    }
                    if (Guard1 != null)
                    {
                        Guard1.Delete();
                        Guard1.MarkAsNoLongerNeeded();
                    }
                    if (Guard2 != null)
                    {
                        Guard2.Delete();
                        Guard2.MarkAsNoLongerNeeded();
                    }
                    if (door != null)
                    {
                        door.Delete();
                        door.MarkAsNoLongerNeeded();
                    }
                    if (door2 != null)
                    {
                        door2.Delete();
                        door2.MarkAsNoLongerNeeded();
                    }
                    if (cashProp != null)
                    {
                        cashProp.Delete();
                        cashProp.MarkAsNoLongerNeeded();
                    }
                    // The grab and the hack minigame end here too, as the grab's case 40 and the
                    // minigame's end leave them, with the bag, laptop and card props gone.
                    if (bagProp != null)
                    {
                        bagProp.Delete();
                    }
                    if (_thermiteProp != null)
                    {
                        _thermiteProp.Delete();
                    }
                    if (_card != null)
                    {
                        _card.Delete();
                    }
                    Game.Player.Character.Task.ClearAll();
                    // Disposes both grab scenes and resets the grab flags as grab case 40 does, so
                    // a grab interrupted by death does not carry over into the next run.
                    Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing01);
                    Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing02);
                    grabbingreset = false;
                    Multiply = 0;
                    noresets = false;
                    scenephase = 0f;
                    firsttime1 = true;
                    firsttime2 = true;
                    grabbingscene = -1;
                    cashgrabbingactive = false;
                    triggerreset = false;
                    Function.Call(Hash.DISPLAY_RADAR, true);
                    // The minigame's looped movement sound is stopped only when death comes during
                    // the hack.
                    if (minigameActive == true)
                    {
                        Function.Call(Hash.STOP_SOUND, MovementSound);
                        Function.Call(Hash.RELEASE_SOUND_ID, MovementSound);
                        minigameActive = false;
                    }
                    for (int i = 0; i < Cars.Count; i++)
                    {
                        Cars[i].Delete();
                    }
                    for (int i = 0; i < Tellers.Count; i++)
                    {
                        Tellers[i].Delete();
                    }
                    for (int i = 0; i < Hostages.Count; i++)
                    {
                        Hostages[i].Delete();
                    }
                    Cars.Clear();
                    Hostages.Clear();
                    Tellers.Clear();
                    cowerhostages = false;

                    Function.Call(Hash.STOP_SOUND, Alarm_Sound);
                    Function.Call(Hash.RELEASE_SOUND_ID, Alarm_Sound);
                    Function.Call(Hash.RELEASE_SOUND_ID, Checkpoint_Sound);
                    // The failure sting plays and the vault door is locked again, the same door
                    // reset case 140 uses.
                    Function.Call(Hash.PLAY_MISSION_COMPLETE_AUDIO, "GENERIC_FAILED");
                    Function.Call(Hash.SET_STATE_OF_CLOSEST_DOOR_OF_TYPE, 961976194, _vaultPos.X, _vaultPos.Y, _vaultPos.Z, true, 0f, 0);

                    RobberyIndex = -1;
                    active = false;
                }
                }
            }
            // The cart grab runs outside the active check and the stage switch, on every tick
            // while cashgrabbingactive is set; stage 120 only waits on grabbingscene.
            if (cashgrabbingactive == true)
            {
                #region CashGrabbingScenes
                // Taps are counted only in states 10 and 20. Each tap adds one to Multiply and
                // raises the rate of scenegrabbing02; the fourth tap sets 1.42, and later taps
                // change nothing. The first tap while no rebuild is blocked also requests a new
                // grab scene through grabbingreset.
                if (grabbingscene == 10 || grabbingscene == 20)
                {
                    if (Game.CurrentInputMode == InputMode.GamePad)
                    {
                        DisplayHelpTextThisFrame("Repeatedly tap ~INPUT_FRONTEND_ACCEPT~ to quickly grab the " + valuable);
                    }
                    if (Game.CurrentInputMode == InputMode.MouseAndKeyboard)
                    {
                        DisplayHelpTextThisFrame("Repeatedly tap ~INPUT_CURSOR_ACCEPT~ to quickly grab the " + valuable);
                    }
                    if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 237) ||
                        Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 201))
                    {
                        if (grabbingreset == false && noresets == false)
                        {
                            grabbingreset = true;
                        }
                        if (Multiply == 0)
                        {
                            // Example: the first tap in state 10 sets rate 0.85 on the old scene,
                            // makes Multiply 1 and goes to 20; the switch below then builds a new
                            // scene at 0.89 in the same tick.
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.85f);
                            Multiply += 1;
                            grabbingscene = 20;
                        }
                        else
                        {
                            if (Multiply == 1)
                            {
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.05f);
                                Multiply += 1;
                                grabbingscene = 20;
                            }
                            else
                            {
                                if (Multiply == 2)
                                {
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.20f);
                                    Multiply += 1;
                                    grabbingscene = 20;
                                }
                                else
                                {
                                    if (Multiply == 3)
                                    {
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.42f);
                                        Multiply += 1;
                                    }
                                }
                            }
                        }
                    }
                }

                switch (grabbingscene)
                {
                    // The radar is hidden and the player is unarmed for the whole grab; grab case
                    // 40 or the death branch turns the radar back on. If the intro scene is not
                    // running it is built now, with the bag and player intro animations. Once it
                    // runs, the machine waits for phase 0.99.
                    case 0:
                        Function.Call(Hash.DISPLAY_RADAR, false);
                        Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                        if (!Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                        {
                            scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                    0f, 0f, cart.Rotation.Z, 2, true, false, 1065353216, 0, 1065353216);

                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                            {
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing01, "bag_intro", LoadDict("anim@heists@ornate_bank@grab_cash"), 1f, -1f, 0, 1148846080);
                                Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
                            }

                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing01, LoadDict("anim@heists@ornate_bank@grab_cash"), "intro",
                                                1.5f, -1f, 13, 16, 1.5f, 0);

                            // scenegrabbing02 is created here as well, so the tap handler and case
                            // 10 have a scene handle to read before the first grab.
                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                0f, 0f, cart.Rotation.Z, 2, true, false, 1065353216, 1f, 0f);
                        }
                        else
                        {
                            if (Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                            {
                                if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01) >= 0.99f)
                                {
                                    grabbingscene = 10;
                                }
                            }
                        }
                        break;
                    // When the previous scene has stopped and nothing is queued, two scenes are
                    // built: 02 holds the cart at scenephase with rate 0, and 01 plays the idle
                    // pose for the player and the bag. The new 01 is running, so this rebuild
                    // happens once per stop, not on every tick.
                    case 10:
                        if (!Function.Call<bool>(Hash.IS_SYNCHRONIZED_SCENE_RUNNING, scenegrabbing01))
                        {
                            if (Multiply == 0)
                            {
                                scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                    0f, 0f, cart.Rotation.Z, 2, true, false, 1065353216, 1f, 0f);

                                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, cart))
                                {
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing02, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000.0f, -4f, 1);
                                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, scenephase);
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0f);
                                }

                                scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                0f, 0f, cart.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);

                                if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                                {
                                    Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing01, "bag_grab_idle", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, 1f, 0, 1148846080);

                                    Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
                                }
                                Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing01, LoadDict("anim@heists@ornate_bank@grab_cash"), "grab_idle",
                                                2f, 1f, 13, 16, 1148846080, 0);
                            }
                        }
                        // Any queued tap sends the machine to 20. Otherwise the cart scene's phase
                        // reaching exactly 1.0 means the cart is empty, and the exit (30) starts.
                        if (Multiply > 0)
                        {
                            grabbingscene = 20;
                        }
                        else
                        {
                            if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02) == 1.0f)
                            {
                                grabbingscene = 30;
                            }
                        }
                        break;
                    case 20:
                        // A requested rebuild creates a fresh 02 at rate 0.89 that carries the
                        // player's grab animation, the bag and the cart at scenephase, and it
                        // spawns the hidden pile prop on the left hand. noresets stops later taps
                        // from requesting another rebuild until the queue is empty.
                        if (grabbingreset == true)
                        {
                            noresets = true;
                            scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                    0f, 0f, cart.Rotation.Z, 2, true, false, 1065353216, 1f, 0f);
                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.89f);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, bagProp))
                            {
                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing02, "bag_grab", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, 1f, 0, 1148846080);
                                // Only the first grab on each cart sets scenephase to
                                // startingphase, the phase chosen at random in case 0, so grabbing
                                // picks up where the cart's shown fill begins.
                                if (firsttime1 == true)
                                {
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, startingphase);
                                    scenephase = startingphase;
                                    firsttime1 = false;
                                }
                                Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
                            }
                            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing02, LoadDict("anim@heists@ornate_bank@grab_cash"), "grab",
                                                4f, 1f, 13, 16, 1148846080, 0);
                            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, cart))
                            {
                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02, scenephase);

                                Model cashp = new Model(grabProp);
                                cashp.Request(10000);
                                cashProp = World.CreateProp(cashp, Game.Player.Character.Position, false, false);
                                cashProp.FreezePosition = true;
                                cashProp.HasCollision = false;
                                cashProp.IsInvincible = true;
                                cashProp.IsVisible = false;
                                cashp.MarkAsNoLongerNeeded();

                                Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, cashProp, Game.Player.Character,
                                            Game.Player.Character.GetBoneIndex(Bone.PH_L_Hand), 0.0f, 0.0f, 0f, 0.0f, 0.0f, 0.0f, 0, 0, 0, 0, 2, 1);

                                Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing02, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000.0f, -4f, 1);
                                if (firsttime2 == true)
                                {
                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, startingphase);
                                    firsttime2 = false;
                                }
                                Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, cart);
                                grabbingreset = false;
                            }
                        }
                        else
                        {
                            // The pile becomes visible when the grab animation fires CASH_APPEAR.
                            if (Function.Call<bool>(Hash.IS_ENTITY_PLAYING_ANIM, Game.Player.Character, "anim@heists@ornate_bank@grab_cash", "grab", 3))
                            {
                                if (Function.Call<bool>(Hash.HAS_ANIM_EVENT_FIRED, Game.Player.Character, Function.Call<int>(Hash.GET_HASH_KEY, "CASH_APPEAR")))
                                {
                                    phase += 0.01007371f;

                                    if (!cashProp.IsVisible)
                                    {
                                        cashProp.IsVisible = true;
                                    }
                                }
                            }
                            if (Function.Call<bool>(Hash.HAS_ANIM_EVENT_FIRED, Game.Player.Character, Function.Call<int>(Hash.GET_HASH_KEY, "RELEASE_CASH_DESTROY")))
                            {
                                // Every release event pays one pile (pilevalue) and consumes one
                                // queued grab. Cash at 55500 per pile, with three
                                // taps, adds 166500 to take.
                                Multiply -= 1;
                                triggerreset = true;
                                take += pilevalue;
                                Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "HUD_FRONTEND_CUSTOM_SOUNDSET", 1);
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "ROBBERY_MONEY_TOTAL", "HUD_FRONTEND_CUSTOM_SOUNDSET", 1);
                                if (triggerreset == true)
                                {
                                    if (Multiply == 0)
                                    {
                                        cashProp.Delete();
                                        cashProp.MarkAsNoLongerNeeded();
                                        scenephase = Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02);
                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0f);
                                        grabbingscene = 10;
                                        triggerreset = false;
                                        noresets = false;
                                    }
                                    else
                                    {
                                        // Grabs still queued: the pile is hidden until the next
                                        // CASH_APPEAR and the rate is set from the remaining
                                        // count. Case 10 then sees Multiply > 0 and returns to 20,
                                        // where no rebuild is pending, so the same scene keeps
                                        // playing. Example: three taps give Multiply 3, and the
                                        // releases leave 2 (1.05), then 1 (0.85), then 0 (stop).
                                        if (Multiply == 1)
                                        {
                                            if (cashProp.IsVisible)
                                            {
                                                cashProp.IsVisible = false;
                                            }
                                            Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 0.85f);
                                            triggerreset = false;
                                            grabbingscene = 10;
                                        }
                                        else
                                        {
                                            if (Multiply == 2)
                                            {
                                                if (cashProp.IsVisible)
                                                {
                                                    cashProp.IsVisible = false;
                                                }
                                                Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.05f);
                                                triggerreset = false;
                                                grabbingscene = 10;
                                            }
                                            else
                                            {
                                                if (Multiply == 3)
                                                {
                                                    if (cashProp.IsVisible)
                                                    {
                                                        cashProp.IsVisible = false;
                                                    }
                                                    Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.20f);
                                                    triggerreset = false;
                                                    grabbingscene = 10;
                                                }
                                                else
                                                {
                                                    if (Multiply == 4)
                                                    {
                                                        if (cashProp.IsVisible)
                                                        {
                                                            cashProp.IsVisible = false;
                                                        }
                                                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing02, 1.42f);
                                                        triggerreset = false;
                                                        grabbingscene = 10;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Exit: a fresh 02 plays the player's and the bag's exit animations, and a new
                    // 01 holds the cart at scenephase with rate 0, so the cart keeps its emptied
                    // look.
                    case 30:
                        scenegrabbing02 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                0f, 0f, cart.Rotation.Z, 2, true, false, 1065353216, 1f, 0f);

                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scenegrabbing02, "bag_exit", LoadDict("anim@heists@ornate_bank@grab_cash"), 1000.0f, -1000f, 0, 1148846080);
                        Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
                        Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, scenegrabbing02, LoadDict("anim@heists@ornate_bank@grab_cash"), "exit", 4f, -4f, 13, 16, 1148846080, 0);

                        scenegrabbing01 = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, cart.Position.X, cart.Position.Y, cart.Position.Z,
                                                0f, 0f, cart.Rotation.Z, 2, false, true, 1065353216, 0, 1065353216);
                        Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing01, "cart_cash_dissapear", "anim@heists@ornate_bank@grab_cash", 1000.0f, -4f, 1);

                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing01, scenephase);
                        Function.Call(Hash.SET_SYNCHRONIZED_SCENE_RATE, scenegrabbing01, 0f);

                        grabbingscene = 40;
                        break;
                    case 40:
                        // When the exit reaches phase 0.99, the bag prop goes, both scenes are
                        // disposed, every grab flag is reset for the next cart and the worn bag
                        // returns. grabbingscene stays 40 until then, which is what robbery stages
                        // 110 and 120 test.
                        if (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, scenegrabbing02) >= 0.99f)
                        {
                            bagProp.Delete();
                            bagProp.MarkAsNoLongerNeeded();
                            Game.Player.Character.Task.ClearAll();


                            Function.Call(Hash.STOP_SYNCHRONIZED_ENTITY_ANIM, cart, scenegrabbing01);


                            Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing01);
                            Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, scenegrabbing02);
                            grabbingreset = false;
                            Multiply = 0;
                            noresets = false;
                            scenephase = 0f;
                            scenerate = 1f;
                            grabbingscenephase = 0f;
                            firsttime1 = true;
                            firsttime2 = true;
                            firsttime3 = true;
                            grabbingscene = -1;
                            cashgrabbingactive = false;
                            triggerreset = false;
                            Function.Call(Hash.DISPLAY_RADAR, true);
                            AddDuffel();
                        }
                        break;
                }
                #endregion
            }
            if (minigameActive == true)
            {
                #region Minigame
                switch (minigameIndex)
                {
                    case 0:

                        Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, "hackingNG", false);



                        break;
                    case 10:
                        if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, "hackingNG"))
                        {
                            minigameIndex = 20;
                        }
                        break;
                    // Requests the hacking movie, restarts the looped movement sound on a fresh ID
                    // and resets the bars. The return value of activatescale is ignored, so case
                    // 20 starts drawing whether or not the movie has loaded yet.
                    case 15:
                        activatescale("HACKING_PC");
                        Function.Call(Hash.RELEASE_SOUND_ID, MovementSound);
                        MovementSound = Function.Call<int>(Hash.GET_SOUND_ID);
                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                        "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                        spriteInfos[0].Moving = true;
                        spriteInfos[1].Moving = true;
                        spriteInfos[2].Moving = true;
                        spriteInfos[3].Moving = true;
                        spriteInfos[4].Moving = true;
                        spriteInfos[5].Moving = true;
                        spriteInfos[6].Moving = true;
                        spriteInfos[7].Moving = true;

                        spriteDatas[0].Y = 0.40000000596f;
                        spriteDatas[1].Y = 0.40000000596f;
                        spriteDatas[2].Y = 0.40000000596f;
                        spriteDatas[3].Y = 0.40000000596f;
                        spriteDatas[4].Y = 0.40000000596f;
                        spriteDatas[5].Y = 0.40000000596f;
                        spriteDatas[6].Y = 0.40000000596f;
                        spriteDatas[7].Y = 0.40000000596f;

                        minigameIndex = 20;
                        break;
                    case 20:
                        // The hacking movie is drawn full screen every tick with its background
                        // method called. The DHMain sprite is drawn over it, and drawSprite keeps
                        // the hackingNG dictionary requested, which the raw DRAW_SPRITE bar calls
                        // below depend on.
                        Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, scaleformloading, 255, 255, 255, 255, 0);
                        Function.Call(Hash.CALL_SCALEFORM_MOVIE_METHOD_WITH_NUMBER, scaleformloading, "SET_BACKGROUND", 4f, -1082130432, -1082130432, -1082130432, -1082130432);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

                        drawSprite("hackingNG", "DHMain", 0.5f, 0.5f, 0.731f, 1.306f, 255, 255, 255, 255);

                        for (int i = 0; i < spriteInfos.Count; i++)//Animation movement
                        {
                            if (spriteInfos[i].Direction == 1)
                            {
                                if (spriteInfos[i].Progress < 1)
                                {
                                    // Progress runs from 0 to 1, and Direction is 1 for up and 0
                                    // for down. Each step is scaled by
                                    // frame time, so the speed is the same at any frame rate.
                                    // Speed = 0.000275 at 60 fps is 0.000275 ×
                                    // 0.0167 × 25 ≈ 0.000115 per frame, about 145 s for one full
                                    // sweep. Later bars start with larger Speed values, so they
                                    // move faster.
                                    spriteInfos[i].Progress += spriteInfos[i].Speed * Timestep() * 25;
                                }
                                else
                                {
                                    // Direction flips only on the tick after Progress passes 1 or
                                    // falls to 0 or below, so Ease can receive a value one step
                                    // beyond either end.
                                    spriteInfos[i].Direction = 0;
                                }
                            }
                            else if (spriteInfos[i].Progress > 0)
                            {
                                spriteInfos[i].Progress -= spriteInfos[i].Speed * Timestep() * 25;
                            }
                            else
                            {
                                spriteInfos[i].Direction = 1;
                            }
                            // Only bars still moving (Moving true) get a new Y from the easing. A
                            // locked bar keeps the 0.574 written when it was hit.
                            if (spriteInfos[i].Val0 == 0 || spriteInfos[i].Moving == true)
                            {
                                spriteDatas[i].Y = Ease(0.744f, 0.4f, spriteInfos[i].Progress);
                            }

                        }
                        // Each bar is drawn at X 0.35 + 0.04 × index. The bar the next release
                        // judges uses DHCompHi and the rest use DHComp.
                        if (currentbar == 0)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.35f, spriteDatas[0].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.35f, spriteDatas[0].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 1)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.39f, spriteDatas[1].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.39f, spriteDatas[1].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 2)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.43f, spriteDatas[2].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.43f, spriteDatas[2].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 3)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.47f, spriteDatas[3].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.47f, spriteDatas[3].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 4)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.51f, spriteDatas[4].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.51f, spriteDatas[4].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 5)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.55f, spriteDatas[5].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.55f, spriteDatas[5].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 6)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.59f, spriteDatas[6].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.59f, spriteDatas[6].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        if (currentbar == 7)
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHCompHi", 0.63f, spriteDatas[7].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        else
                        {
                            Function.Call(Hash.DRAW_SPRITE, "hackingNG", "DHComp", 0.63f, spriteDatas[7].Y, 0.4f, 0.4f, 0, 255, 255, 255, 255, 0);
                        }
                        // A release of the checked control judges only currentbar. A hit moves
                        // currentbar up and starts barHoldUntil, which keeps the next bar's block
                        // from judging the same release. A miss on bar k with k > 0 sends
                        // currentbar back to k−1 and unlocks that bar.
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_RELEASED, 2, 201))
                        {
                            if (currentbar == 0)
                            {
                                // A hit parks the bar at 0.574 and stops it. For example, a bar at
                                // Y 0.58 is inside 0.53 to 0.62 and locks, while one at 0.65 is a
                                // miss.
                                if (check(spriteDatas[0].Y) == 1)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Pin_Good",
                                        "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                    column1 = true;
                                    spriteInfos[0].Moving = false;
                                    spriteDatas[0].Y = 0.574;
                                    barHoldUntil = Game.GameTime + 40;
                                    Function.Call(Hash.STOP_SOUND, MovementSound);
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                        "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                    currentbar = 1;
                                }
                                // A miss on the first bar has no bar to fall back to, so it only
                                // plays the bad sound.
                                if (check(spriteDatas[0].Y) == 0)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                        "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                }
                            }
                            if (currentbar == 1)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[1].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column2 = true;
                                        spriteInfos[1].Moving = false;
                                        spriteDatas[1].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 2;
                                    }
                                    if (check(spriteDatas[1].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 0;
                                        spriteInfos[0].Moving = true;
                                        column1 = false;
                                    }
                                }
                            }
                            if (currentbar == 2)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[2].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column3 = true;
                                        spriteInfos[2].Moving = false;
                                        spriteDatas[2].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 3;
                                    }
                                    if (check(spriteDatas[2].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 1;
                                        spriteInfos[1].Moving = true;
                                        column2 = false;
                                    }
                                }
                            }
                            if (currentbar == 3)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[3].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column4 = true;
                                        spriteInfos[3].Moving = false;
                                        spriteDatas[3].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 4;
                                    }
                                    if (check(spriteDatas[3].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 2;
                                        spriteInfos[2].Moving = true;
                                        column3 = false;
                                    }
                                }
                            }
                            if (currentbar == 4)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[4].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column5 = true;
                                        spriteInfos[4].Moving = false;
                                        spriteDatas[4].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 5;
                                    }
                                    if (check(spriteDatas[4].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 3;
                                        spriteInfos[3].Moving = true;
                                        column4 = false;
                                    }
                                }
                            }
                            if (currentbar == 5)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[5].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column6 = true;
                                        spriteInfos[5].Moving = false;
                                        spriteDatas[5].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 6;
                                    }
                                    if (check(spriteDatas[5].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 4;
                                        spriteInfos[4].Moving = true;
                                        column5 = false;
                                    }
                                }
                            }
                            if (currentbar == 6)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    if (check(spriteDatas[6].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column7 = true;
                                        spriteInfos[6].Moving = false;
                                        spriteDatas[6].Y = 0.574;
                                        barHoldUntil = Game.GameTime + 40;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, MovementSound, "Pin_Movement",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 7;
                                    }
                                    if (check(spriteDatas[6].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 5;
                                        spriteInfos[5].Moving = true;
                                        column6 = false;
                                    }
                                }
                            }
                            if (currentbar == 7)
                            {
                                if (Game.GameTime > barHoldUntil)
                                {
                                    // The last bar does not advance currentbar. Locking it sets
                                    // column8, and the all-columns check below ends the hack in
                                    // the same tick.
                                    if (check(spriteDatas[7].Y) == 1)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 1, "Pin_Good",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        column8 = true;
                                        spriteInfos[7].Moving = false;
                                        spriteDatas[7].Y = 0.574;
                                        Function.Call(Hash.STOP_SOUND, MovementSound);
                                        Function.Call(Hash.RELEASE_SOUND_ID, MovementSound);
                                    }
                                    if (check(spriteDatas[7].Y) == 0)
                                    {
                                        Function.Call(Hash.PLAY_SOUND_FRONTEND, 2, "Pin_Bad",
                                            "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                                        currentbar = 6;
                                        column7 = false;
                                        spriteInfos[6].Moving = true;
                                    }
                                }
                            }
                        }
                        // The hack succeeds only when all eight columns are locked. Clearing
                        // minigameActive here is what case 60 of the robbery waits for.
                        if (column1 == true && column2 == true && column3 == true && column4 == true
                            && column5 == true && column6 == true && column7 == true && column8 == true)
                        {
                            // Success restores every bar and flag to the start state, so a later
                            // hack begins from the first bar.
                            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Hack_Success",
                                        "DLC_HEIST_BIOLAB_PREP_HACKING_SOUNDS", true);
                            minigameActive = false;
                            spriteInfos[0].Moving = true;
                            spriteInfos[1].Moving = true;
                            spriteInfos[2].Moving = true;
                            spriteInfos[3].Moving = true;
                            spriteInfos[4].Moving = true;
                            spriteInfos[5].Moving = true;
                            spriteInfos[6].Moving = true;
                            spriteInfos[7].Moving = true;

                            spriteDatas[0].Y = 0.40000000596f;
                            spriteDatas[1].Y = 0.40000000596f;
                            spriteDatas[2].Y = 0.40000000596f;
                            spriteDatas[3].Y = 0.40000000596f;
                            spriteDatas[4].Y = 0.40000000596f;
                            spriteDatas[5].Y = 0.40000000596f;
                            spriteDatas[6].Y = 0.40000000596f;
                            spriteDatas[7].Y = 0.40000000596f;
                            column1 = false;
                            column2 = false;
                            column3 = false;
                            column4 = false;
                            column5 = false;
                            column6 = false;
                            column7 = false;
                            column8 = false;
                            currentbar = 0;
                        }
                        break;
                }
            }
                #endregion
        }
        

        /// <summary>
        /// Has an empty body; input is polled in onTick through the game's control checks.
        /// </summary>
        private void onKeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Builds the charge-placing scene at the charge spot and heading, puts the player's
        /// thermal_charge animation and the bag's matching animation into it, and returns the scene
        /// handle. bagProp must already be spawned, because its animation is added here.
        /// </summary>
        private int CreateDoorMeltingScene(Ped ped, PosInfo pos)
        {
            int scene = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, pos.Position.X, pos.Position.Y, pos.Position.Z, 0f, 0f, pos.Heading, 2);

            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, ped, scene, LoadDict("anim@heists@ornate_bank@thermal_charge"), "thermal_charge", 1f, -1f, 3341,
                        16, 1148846080, 0);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, scene, "bag_thermal_charge", LoadDict("anim@heists@ornate_bank@thermal_charge"), 1f, -1f, 0,
                        1148846080);
            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
            return scene;
        }

        /// <summary>
        /// Seconds taken by the last frame, about 0.0167 at 60 fps; the bar movement multiplies by
        /// it so the bars move at the same speed at any frame rate.
        /// </summary>
        private float Timestep()
        {
            return Function.Call<float>(Hash.GET_FRAME_TIME);
        }

        /// <summary>
        /// Records the charge spot for CreateDoorMeltingScene and queues a run, a slide and a 1 s
        /// wait towards a point offset from it. The parameter door hides the field of the same
        /// name. The offset is subtracted on the world axes, not along the heading: for the first
        /// gate, (257.41, 220.19, 106.40) − (0, 1, 0) = (257.41, 219.19, 106.40).
        /// </summary>
        private void StartDoorMelting(PosInfo door, Vector3 offset)
        {
            var driver = Game.Player.Character;

            driver.Weapons.Select(driver.Weapons[WeaponHash.Unarmed]);

            _currentThermalPos = door;

            using (TaskSequence sequence = new TaskSequence())
            {
                sequence.AddTask.RunTo(door.Position - offset);
                sequence.AddTask.SlideTo(door.Position - offset, door.Heading);
                sequence.AddTask.Wait(1000);
                sequence.Close();
                driver.Task.PerformSequence(sequence);
            }
        }

        /// <summary>
        /// Multiplies by 57.29578, the number of degrees in one radian.
        /// </summary>
        public double ToDegrees(double radians)
        {
            return radians * 57.29578;
        }

        public double Ease(float from, float to, double progress)
        {
            // Cosine easing between from and to, with progress running from 0 to 1. blend runs
            // from 0 to 1, so the result blends from into to. progress = 0 gives cos(0) = 1, so
            // blend = 0 and the call returns from (0.744, the low end of a bar's travel).
            // ToDegrees scales the angle by 57.29578 before it reaches Math.Cos, so the curve is
            // not a plain half-wave over 0..1.
            double blend = (1d - Math.Cos(ToDegrees(progress * 3.141593))) * 0.5;
            return from * (1d - blend) + to * blend;
        }

        /// <summary>
        /// Plays one hack animation set (enter or exit) at the fixed panel spot and pauses the
        /// script until it completes. The animation names are built from name: "exit" gives
        /// hack_exit for the player and hack_exit_bag, hack_exit_laptop and hack_exit_card for the
        /// three props, which must all exist.
        /// </summary>
        private void CreateBlockingHackingScene(string name)
        {
            var origin = new Vector3(252.8668f, 228.5071f, 102.0883f);
            var pos = Function.Call<int>(Hash.CREATE_SYNCHRONIZED_SCENE, origin.X, origin.Y, origin.Z, 0f, 0f, 73.15f, 2);
            Function.Call(Hash.TASK_SYNCHRONIZED_SCENE, Game.Player.Character, pos, LoadDict("anim@heists@ornate_bank@hack"), "hack_" + name, 1f, -1f, 3341, 16,
                        1148846080, 0);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, bagProp, pos, "hack_" + name + "_bag", LoadDict("anim@heists@ornate_bank@hack"), 1f, -1f, 0,
                        1148846080);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, _thermiteProp, pos, "hack_" + name + "_laptop", LoadDict("anim@heists@ornate_bank@hack"), 1f, -1f, 0,
                        1148846080);
            Function.Call(Hash.PLAY_SYNCHRONIZED_ENTITY_ANIM, _card, pos, "hack_" + name + "_card", LoadDict("anim@heists@ornate_bank@hack"), 1f, -1f, 0,
                        1148846080);
            Function.Call(Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE, bagProp);
            int counter = 0;
            bool markedForReload = false;
            // Yields each frame until the phase reaches 1. If more than 20 frames pass and the
            // phase is still exactly 0, the scene is treated as not started and the whole method
            // runs again; the stalled scene is disposed after that retry returns.
            while (Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, pos) < 1.0f)
            {
                Script.Yield();
                counter += 1;

                if (counter > 20 && Function.Call<float>(Hash.GET_SYNCHRONIZED_SCENE_PHASE, pos) == 0.0f)
                {
                    markedForReload = true;
                    break;
                }
            }

            if (markedForReload) CreateBlockingHackingScene(name);
            Function.Call(Hash.DISPOSE_SYNCHRONIZED_SCENE, pos);
        }

        /// <summary>
        /// Shows the text as help through the literal STRING entry, with the text added as a
        /// substring. The stages call it on every tick the player is in range.
        /// </summary>
        private void DisplayHelpTextThisFrame(string text)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 0, 0, 1, -1);
        }

        /// <summary>
        /// Requests the dictionary on every call and draws only once it reports loaded, so the
        /// first frames after a request draw nothing. This overload takes a colour; the
        /// six-argument one draws white at alpha 200.
        /// </summary>
        private void drawSprite(string textureDict, string textureName, float screenX, float screenY, float width, float height, int r, int g, int b, int alpha)
        {
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, 0);
            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, textureDict))
            {
                Function.Call(Hash.DRAW_SPRITE, textureDict, textureName, screenX, screenY, width, height, 0, r, g, b, alpha, 0);
            }
        }

        /// <summary>
        /// Returns 1 when barY is inside the hit window, ends included, and 0 otherwise: 0.53 and
        /// 0.62 both count, 0.529 does not.
        /// </summary>
        private int check(double barY)
        {
            if (barY >= hitWindowTop && barY <= hitWindowBottom)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Requests the movie instance on every call and stores its handle in scaleformloading. It
        /// returns 1 only if the movie is already loaded at that moment.
        /// </summary>
        private int activatescale(string scale)
        {
            scaleformloading = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE_INSTANCE, scale);
            if (Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, scaleformloading))
            {
                return 1;
            }
            return 0;
        }

        private void drawSprite(string textureDict, string textureName, float screenX, float screenY, float width, float height)
        {
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, 0);
            if (Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, textureDict))
            {
                Function.Call(Hash.DRAW_SPRITE, textureDict, textureName, screenX, screenY, width, height, 0, 255, 255, 255, 200, 0);
            }
        }

        /// <summary>
        /// Draws literal text in the given colour at screen X and Y; the scale argument goes to
        /// SET_TEXT_WRAP as its second value.
        /// </summary>
        private void drawText(string text, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_WRAP, 0.0f, scale);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0.1);
        }

        /// <summary>
        /// Draws amount through the ESDOLLA entry, adding it both as a plain integer component and
        /// as a formatted one; the take counter is drawn this way.
        /// </summary>
        private void drawNumber(int amount, float x, float y, float scale, int r, int g, int b)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "ESDOLLA");
            Function.Call(Hash.ADD_TEXT_COMPONENT_INTEGER, amount);
            Function.Call(Hash.ADD_TEXT_COMPONENT_FORMATTED_INTEGER, amount, 1);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, 255);
            Function.Call(Hash.SET_TEXT_WRAP, 0.0f, scale);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0.1);
        }
        /// <summary>
        /// Puts the worn bag back on the player: component 9 with drawable 1 for the three story
        /// characters, and component 5 with drawable 45 for the two freemode models. Any other
        /// model is left unchanged. Each stage that hides the bag with DelDuffel calls this once
        /// its loose bag prop is gone.
        /// </summary>
        private void AddDuffel()
        {
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 1, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 5, 45, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 5, 45, 0, 2);
            }
        }
        /// <summary>
        /// Counterpart of AddDuffel that sets the same component to drawable 0, hiding the worn bag
        /// while a loose bag prop plays in a scene. The success message and both end paths also
        /// call it.
        /// </summary>
        private void DelDuffel()
        {
            if (Game.Player.Character.Model == PedHash.Franklin)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Michael)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.Trevor)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 9, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeMale01)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 5, 0, 0, 2);
            }
            if (Game.Player.Character.Model == PedHash.FreemodeFemale01)
            {
                var player = Game.Player.Character;
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, player, 5, 0, 0, 2);
            }
        }
        private void DisplayScriptedHelpText(string gxt, string name)
        {
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_HELP, gxt, 3);
            if (Function.Call<bool>(Hash.END_TEXT_COMMAND_DISPLAY_HELP, 3))
            {
                Function.Call(Hash._SET_TEXT_COMPONENT_FORMAT, name, 1);
            }
        }
        /// <summary>
        /// Request waits up to 10 s; then, if the model is valid and in the image, it is polled
        /// every 50 ms until it loads. An invalid model is marked no longer needed and still
        /// returned, so the caller gets a Model in both cases.
        /// </summary>
        public Model RequestModel(VehicleHash Name)
        {
            Model model4 = new Model(Name);
            model4.Request(10000);
            if (model4.IsInCdImage && model4.IsValid)
            {
                while (!model4.IsLoaded) Script.Wait(50);
                return model4;
            }
            else
            {
                model4.MarkAsNoLongerNeeded();
                return model4;
            }
        }
        /// <summary>
        /// Requests an animation dictionary and yields until it loads, then returns the same name
        /// so the call can sit inline as an argument. It pauses the calling script with no time
        /// limit.
        /// </summary>
        public static string LoadDict(string dict)
        {
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, dict))
            {
                Function.Call(Hash.REQUEST_ANIM_DICT, dict);
                Script.Yield();
            }
            return dict;
        }
    }
}
