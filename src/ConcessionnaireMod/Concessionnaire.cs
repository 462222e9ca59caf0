/*
 * Runs an in-game car dealership: a map blip and a ground marker at an office, a mouse-driven menu
 * of vehicles grouped by category, and two outcomes, buying a persistent car or taking a
 * two-minute test drive. The script ticks every frame. Each tick draws the marker, polls the test
 * timer and, while a menu flag is set, blocks game controls and redraws the main menu or the
 * action prompt, because these draw calls last one frame. Pressing E near the marker resets the
 * selection state and opens the menu. DrawMainMenu then moves from the category list to a vehicle
 * list to the prompt through _selectedCategory, _selectedVehicle, _menuOpen and _actionPromptOpen.
 * A test ends on timeout, on loss of its vehicle or on F, and its car is also deleted when the
 * script aborts.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.UI;
using GTA.Native;
using GTA.Math;

namespace ConcessionnaireMod
{
    /// <summary>
    /// The scripting runtime creates this Script subclass and raises Tick, KeyDown and Aborted on
    /// it. Every field below is read and written only from the constructor and those handlers, so
    /// the menu, prompt and test flags never change between two steps of a handler except through
    /// that handler's own calls.
    /// </summary>
    public class Concessionnaire : Script
    {
        // Coordonnées du marqueur (Bureau)
        private static readonly Vector3 MarkerPos = new Vector3(-804.336f, -224.658f, 37.225f);
        
        // Point du parking de spawn
        private static readonly Vector3 SpawnPos = new Vector3(-762.192f, -229.237f, 37.284f);
        // Orientation en degrés spécifiée pour le spawn
        private const float SpawnHeading = 25.719f; 

        // Styles d'affichage
        private static readonly Color BgColor = Color.FromArgb(240, 15, 18, 22);
        /// <summary>
        /// Colors are built as FromArgb(alpha, red, green, blue). DrawRect and DrawText pass all
        /// four channels to the native calls, so 255 is fully opaque and the panel's 240 lets a
        /// little of the scene show through.
        /// </summary>
        private static readonly Color HeaderColor = Color.FromArgb(255, 0, 110, 220);
        /// <summary>
        /// Fill of a menu row or the Buy button while the cursor is over it. The label drawn on
        /// that fill switches from white to black at the same time.
        /// </summary>
        private static readonly Color HoverColor = Color.FromArgb(255, 0, 200, 120);
        /// <summary>
        /// Resting fill of every list row and of both prompt buttons. Its alpha of 200 is lower
        /// than the panel's, so rows read slightly lighter than the panel behind them.
        /// </summary>
        private static readonly Color ButtonColor = Color.FromArgb(200, 30, 35, 40);
        
        /// <summary>
        /// The scrollbar is drawn in two layers at the same x: this track first, then the thumb on
        /// top of it.
        /// </summary>
        private static readonly Color ScrollTrackColor = Color.FromArgb(100, 50, 50, 50);
        private static readonly Color ScrollThumbColor = Color.FromArgb(200, 100, 100, 100);
        /// <summary>
        /// Same blue as the header. DrawMainMenu uses it while the thumb is hovered or being
        /// dragged, and ScrollThumbColor otherwise.
        /// </summary>
        private static readonly Color ScrollThumbHoverColor = Color.FromArgb(255, 0, 110, 220);

        // Limite d'affichage des véhicules simultanément dans le menu défilant
        private const int MaxItemsDisplayed = 10;

        /// <summary>
        /// Maps a category name to its ordered vehicle list. The category view lists Keys in
        /// enumeration order and the vehicle view lists entries by index, so list order is menu
        /// order. InitializeVehicles fills it once with 13 keys, which is more than
        /// MaxItemsDisplayed, so the category view has a scrollbar.
        /// </summary>
        private Dictionary<string, List<VehicleInfo>> _categories = new Dictionary<string, List<VehicleInfo>>();

        /// <summary>
        /// Null means the category list is shown. Any other value must be a key of _categories,
        /// because OnTick and DrawMainMenu index the dictionary with it directly, and an unknown
        /// key would throw KeyNotFoundException.
        /// </summary>
        private string _selectedCategory = null;
        /// <summary>
        /// Set when a vehicle row is clicked and read by DrawActionPrompt, which draws nothing
        /// while it is null. Pressing E to open the menu clears it again.
        /// </summary>
        private VehicleInfo _selectedVehicle = null;
        /// <summary>
        /// True while the category or vehicle list is shown. The code that sets it also clears
        /// _actionPromptOpen, and the reverse holds, so the two flags are never set at once by
        /// these handlers.
        /// </summary>
        private bool _menuOpen = false;
        /// <summary>
        /// True while the Buy/Test/Back prompt is shown. While either flag is set, OnTick keeps the
        /// cursor visible and the attack and camera controls disabled, and E cannot reopen the
        /// menu.
        /// </summary>
        private bool _actionPromptOpen = false;

        // Variables de gestion du test routier
        private bool _isTesting = false;
        /// <summary>
        /// Car spawned for a test drive. Unlike a bought car it is not made persistent.
        /// EndVehicleTest or OnScriptAborted deletes it, and HandleTestLogic ends the test as soon
        /// as it is null or no longer exists.
        /// </summary>
        private GTA.Vehicle _testVehicle = null;
        /// <summary>
        /// Absolute deadline on the Game.GameTime clock in milliseconds. StartVehicleTest sets it
        /// to the start time plus 120000, and HandleTestLogic subtracts the current GameTime from
        /// it to get the time left.
        /// </summary>
        private int _testEndTime = 0;
        /// <summary>
        /// Player position recorded at the moment Test is clicked, before the player is seated in
        /// the test car. EndVehicleTest teleports the player back to it.
        /// </summary>
        private Vector3 _posBeforeTest = Vector3.Zero;

        // Variables de scrolling et barre de défilement
        private int _scrollIndex = 0;
        /// <summary>
        /// _scrollIndex above is the list index of the first visible row. The wheel and drag code
        /// keep it within 0..count-10, both lists share it, and it is reset to 0 whenever the view
        /// changes. _isDraggingScrollbar is set by a press on the thumb or track and cleared on any
        /// frame where the left button is not held. While it is set, row and close clicks are
        /// ignored.
        /// </summary>
        private bool _isDraggingScrollbar = false;

        /// <summary>
        /// Wires the handlers, creates the map blip once and fills the catalog. Interval 0 makes
        /// Tick run every frame, which the DRAW_RECT, DRAW_MARKER and text calls need because each
        /// of them draws for a single frame only.
        /// </summary>
        public Concessionnaire()
        {
            this.Tick += OnTick;
            this.KeyDown += OnKeyDown;
            this.Aborted += OnScriptAborted;
            this.Interval = 0;

            // The blip sits on the office marker. Its properties are set only when creation
            // returned an object. IsShortRange makes it appear on the radar only when the player
            // is nearby, though it still shows on the full map.
            Blip blip = World.CreateBlip(MarkerPos);
            if (blip != null)
            {
                blip.Sprite = BlipSprite.PersonalVehicleCar;
                blip.Color = BlipColor.Blue;
                blip.Name = "Car Dealership";
                blip.IsShortRange = true;
            }

            // The catalog is filled after the handlers are attached, but no tick runs before the
            // constructor returns, so OnTick never sees an empty dictionary.
            InitializeVehicles();
        }

        /// <summary>
        /// Builds the fixed catalog. Each entry carries a label shown in the menu and prompt, a
        /// model name passed to new Model when spawning, and a price that is compared with and
        /// subtracted from Game.Player.Money. Model names are not checked here; an unknown one is
        /// only detected when Buy or Test is clicked. Assigning through the indexer replaces a
        /// list, so calling this again would not throw on duplicate keys. Sedans has 36 entries, so
        /// its view scrolls from index 0 to 26.
        /// </summary>
        private void InitializeVehicles()
        {
            // Sedans
            _categories["Sedans"] = new List<VehicleInfo>
            {
                new VehicleInfo("Asea", "asea", 12500),
                new VehicleInfo("Asterope", "asterope", 26000),
                new VehicleInfo("Asterope GZ", "asterope2", 28000),
                new VehicleInfo("Chavos V6", "chavosv6", 14000),
                new VehicleInfo("Cinquemila", "cinquemila", 95000),
                new VehicleInfo("Cognoscenti", "cognoscenti", 190000),
                new VehicleInfo("Cognoscenti 55", "cog55", 154000),
                new VehicleInfo("Deity", "deity", 185000),
                new VehicleInfo("Emperor", "emperor", 14000),
                new VehicleInfo("Fugitive", "fugitive", 32000),
                new VehicleInfo("Glendale", "glendale", 45000),
                new VehicleInfo("Glendale Custom", "glendale2", 125000),
                new VehicleInfo("Hardy Way", "hardy", 42000),
                new VehicleInfo("Ingot", "ingot", 9500),
                new VehicleInfo("Intruder", "intruder", 28000),
                new VehicleInfo("Minimus", "minimus", 12000),
                new VehicleInfo("Premier", "premier", 25000),
                new VehicleInfo("Primo", "primo", 9000),
                new VehicleInfo("Primo Custom", "primo2", 130000),
                new VehicleInfo("Regina", "regina", 6000),
                new VehicleInfo("Rhinehart", "rhinehart", 78000),
                new VehicleInfo("Romero", "romero", 18000),
                new VehicleInfo("Schafter", "schafter2", 65000),
                new VehicleInfo("Sentinel XS4", "sentinel6", 64000),
                new VehicleInfo("Stafford", "stafford", 280000),
                new VehicleInfo("Stanier", "stanier", 11000),
                new VehicleInfo("Stratum", "stratum", 12000),
                new VehicleInfo("Stretch", "stretch", 140000),
                new VehicleInfo("Super Diamond", "superd", 210000),
                new VehicleInfo("Surge", "surge", 38000),
                new VehicleInfo("Tailgater", "tailgater", 55000),
                new VehicleInfo("Tailgater S", "tailgater2", 115000),
                new VehicleInfo("Vorschlaghammer", "vorschlaghammer", 85000),
                new VehicleInfo("Warrener", "warrener", 75000),
                new VehicleInfo("Warrener HKR", "warrener2", 95000),
                new VehicleInfo("Washington", "washington", 22000)
            };

            // Vans
            _categories["Vans"] = new List<VehicleInfo>
            {
                new VehicleInfo("Bison", "bison", 30000),
                new VehicleInfo("Bison V2", "bison2", 32000),
                new VehicleInfo("Bison V3", "bison3", 32000),
                new VehicleInfo("Bobcat XL", "bobcatxl", 23000),
                new VehicleInfo("Boxville GoPostal", "boxville2", 24000),
                new VehicleInfo("Boxville Humane Labs", "boxville3", 24000),
                new VehicleInfo("Boxville LSDS", "boxville6", 24000),
                new VehicleInfo("Boxville LSDWP", "boxville", 24000),
                new VehicleInfo("Boxville Post OP", "boxville4", 24000),
                new VehicleInfo("Burrito", "burrito", 40000),
                new VehicleInfo("Burrito V2", "burrito2", 42000),
                new VehicleInfo("Burrito V3", "burrito3", 42000),
                new VehicleInfo("Burrito V4", "burrito4", 42000),
                new VehicleInfo("Camper", "camper", 30000),
                new VehicleInfo("Journey", "journey", 15000),
                new VehicleInfo("Journey II", "journey2", 18000),
                new VehicleInfo("Minivan", "minivan", 28000),
                new VehicleInfo("Minivan Custom", "minivan2", 110000),
                new VehicleInfo("Mule", "mule3", 38000),
                new VehicleInfo("Paradise", "paradise", 25000),
                new VehicleInfo("Pony", "pony", 18000),
                new VehicleInfo("Pony V2", "pony2", 22000),
                new VehicleInfo("Rumpo", "rumpo", 13000),
                new VehicleInfo("Rumpo V2", "rumpo2", 15000),
                new VehicleInfo("Rumpo Custom", "rumpo3", 135000),
                new VehicleInfo("Speedo", "speedo", 20000),
                new VehicleInfo("Speedo Custom", "speedo4", 220000),
                new VehicleInfo("Surfer", "surfer", 14000),
                new VehicleInfo("Surfer V2", "surfer2", 9000),
                new VehicleInfo("Taco Van", "taco", 55000),
                new VehicleInfo("Youga", "youga", 16000),
                new VehicleInfo("Youga Classic", "youga2", 65000),
                new VehicleInfo("Youga Classic 4x4", "youga3", 165000)
            };

            // Compacts
            _categories["Compacts"] = new List<VehicleInfo>
            {
                new VehicleInfo("Asbo", "asbo", 42000),
                new VehicleInfo("Blista", "blista", 48000),
                new VehicleInfo("Blista Kanjo", "kanjo", 85000),
                new VehicleInfo("Brioso 300", "brioso2", 12000),
                new VehicleInfo("Brioso 300 Large", "brioso3", 48000),
                new VehicleInfo("Briso R/A", "brioso", 65000),
                new VehicleInfo("Club", "club", 78000),
                new VehicleInfo("Dilettante", "dilettante", 22000),
                new VehicleInfo("Issi", "issi2", 18000),
                new VehicleInfo("Issi classic", "issi3", 32000),
                new VehicleInfo("Panto", "panto", 26000),
                new VehicleInfo("Prairie", "prairie", 25000),
                new VehicleInfo("Rhapsody", "rhapsody", 35000),
                new VehicleInfo("Weevil", "weevil", 24000)
            };

            // Coupes
            _categories["Coupes"] = new List<VehicleInfo>
            {
                new VehicleInfo("Cognoscenti Cabrio", "cogcabrio", 220000),
                new VehicleInfo("Euros X32", "eurosx32", 150000),
                new VehicleInfo("Exemplar", "exemplar", 180000),
                new VehicleInfo("F620", "f620", 80000),
                new VehicleInfo("Felon", "felon", 38000),
                new VehicleInfo("Felon GT", "felon2", 43000),
                new VehicleInfo("FR36", "fr36", 135000),
                new VehicleInfo("Jackal", "jackal", 26000),
                new VehicleInfo("Kanjo SJ", "kanjosj", 65000),
                new VehicleInfo("Oracle", "oracle2", 35000),
                new VehicleInfo("Oracle XS", "oracle", 32000),
                new VehicleInfo("Postlude", "postlude", 42000),
                new VehicleInfo("Previon", "previon", 72000),
                new VehicleInfo("Sentinel", "sentinel2", 90000),
                new VehicleInfo("Sentinel XS", "sentinel", 85000),
                new VehicleInfo("Windsor", "windsor", 260000),
                new VehicleInfo("Windsor Drop", "windsor2", 295000),
                new VehicleInfo("Zion", "zion", 24000),
                new VehicleInfo("Zion Cabrio", "zion2", 28000)
            };

            // Muscle
            _categories["Muscle"] = new List<VehicleInfo>
            {
                new VehicleInfo("Beater Dukes", "dukes3", 12000),
                new VehicleInfo("Blade", "blade", 35000),
                new VehicleInfo("Brigham", "brigham", 68000),
                new VehicleInfo("Broadway", "broadway", 65000),
                new VehicleInfo("Buccaneer", "buccaneer", 22000),
                new VehicleInfo("Buccaneer Custom", "buccaneer2", 78000),
                new VehicleInfo("Buffalo EVX", "buffalo5", 240000),
                new VehicleInfo("Buffalo STX", "buffalo4", 210000),
                new VehicleInfo("Chino", "chino", 30000),
                new VehicleInfo("Chino Custom", "chino2", 82000),
                new VehicleInfo("Clique", "clique", 55000),
                new VehicleInfo("Clique Break", "clique2", 65000),
                new VehicleInfo("Coquette Blackfin", "coquette3", 68000),
                new VehicleInfo("Deviant", "deviant", 72000),
                new VehicleInfo("Dominator", "dominator", 40000),
                new VehicleInfo("Dominator ASP", "dominator7", 110000),
                new VehicleInfo("Dominator FX", "dominator10", 98000),
                new VehicleInfo("Dominator GT", "dominator9", 130000),
                new VehicleInfo("Dominator GTT", "dominator8", 85000),
                new VehicleInfo("Dominator GTX", "dominator3", 65000),
                new VehicleInfo("Dukes", "dukes", 42000),
                new VehicleInfo("Ellie", "ellie", 58000),
                new VehicleInfo("Eudora", "eudora", 60000),
                new VehicleInfo("Faction", "faction", 18000),
                new VehicleInfo("Faction Custom", "faction2", 74000),
                new VehicleInfo("Faction Custom Donk", "faction3", 88000),
                new VehicleInfo("Gauntlet", "gauntlet", 32000),
                new VehicleInfo("Gauntlet Classic", "gauntlet3", 46000),
                new VehicleInfo("Gauntlet Classic Custom", "gauntlet5", 115000),
                new VehicleInfo("Gauntlet Hellfire", "gauntlet4", 145000),
                new VehicleInfo("Greenwood", "greenwood", 28000),
                new VehicleInfo("Hermes", "hermes", 70000),
                new VehicleInfo("Hotknife", "hotknife", 50000),
                new VehicleInfo("Hustler", "hustler", 55000),
                new VehicleInfo("Impaler", "impaler", 45000),
                new VehicleInfo("Impaler LX", "impaler6", 48000),
                new VehicleInfo("Impaler SZ", "impaler5", 80000),
                new VehicleInfo("Lurcher", "lurcher", 75000),
                new VehicleInfo("Manana Custom", "manana2", 24000),
                new VehicleInfo("Moonbeam", "moonbeam", 14000),
                new VehicleInfo("Moonbeam Custom", "moonbeam2", 32000),
                new VehicleInfo("Nightshade", "nightshade", 62000),
                new VehicleInfo("Peyote Gasser", "peyote2", 95000),
                new VehicleInfo("Phoenix", "phoenix", 38000),
                new VehicleInfo("Picador", "picador", 16000),
                new VehicleInfo("Rat-Loader", "ratloader", 4000),
                new VehicleInfo("Rat-Truck", "ratloader2", 9000),
                new VehicleInfo("Ruiner", "ruiner", 28000),
                new VehicleInfo("Rusty Ruiner", "ruiner3", 11000),
                new VehicleInfo("Ruiner 2000", "ruiner2", 95000),
                new VehicleInfo("Ruiner ZZ-8", "ruiner4", 82000),
                new VehicleInfo("Sabre Turbo", "sabregt", 35000),
                new VehicleInfo("Sabre Turbo Custom", "sabregt2", 85000),
                new VehicleInfo("Slamvan", "slamvan", 22000),
                new VehicleInfo("Slamvan Custom", "slamvan3", 75000),
                new VehicleInfo("Stalion", "stalion", 18000),
                new VehicleInfo("Tahoma", "tahoma", 38000),
                new VehicleInfo("Tampa", "tampa", 38000),
                new VehicleInfo("Tampa GT", "tampa4", 88000),
                new VehicleInfo("Tulip", "tulip", 48000),
                new VehicleInfo("Tulip M-100", "tulip2", 52000),
                new VehicleInfo("Vamos", "vamos", 44000),
                new VehicleInfo("Vigero", "vigero", 24000),
                new VehicleInfo("Vigero ZX", "vigero2", 145000),
                new VehicleInfo("Vigero ZX Décapotable", "vigero3", 155000),
                new VehicleInfo("Virgo", "virgo", 26000),
                new VehicleInfo("Virgo Classic", "virgo3", 29000),
                new VehicleInfo("Virgo Classic Custom", "virgo2", 79000),
                new VehicleInfo("Voodoo", "voodoo2", 8000),
                new VehicleInfo("Voodoo Custom", "voodoo", 68000),
                new VehicleInfo("Weevil Custom", "weevil2", 110000),
                new VehicleInfo("Yosemite", "yosemite", 45000),
                new VehicleInfo("Drift Yosemite", "yosemite2", 92000)
            };

            // Tuners
            _categories["Tuners"] = new List<VehicleInfo>
            {
                new VehicleInfo("Calico GTF", "calico", 145000),
                new VehicleInfo("Comet S2", "comet6", 185000),
                new VehicleInfo("Cypher", "cypher", 155000),
                new VehicleInfo("Euros", "euros", 110000),
                new VehicleInfo("Futo GTX", "futo2", 45000),
                new VehicleInfo("Growler", "growler", 160000),
                new VehicleInfo("Jester RR", "jester4", 175000),
                new VehicleInfo("LSCM Cheetah Classique", "cheetah3", 165000),
                new VehicleInfo("LSCM Jester RR", "jester5", 175000),
                new VehicleInfo("Remus", "remus", 75000),
                new VehicleInfo("RT3000", "rt3000", 82000),
                new VehicleInfo("Sultan RS Classique", "sultan3", 130000),
                new VehicleInfo("Vectre", "vectre", 165000),
                new VehicleInfo("ZR350", "zr350", 120000)
            };

            // SUVs
            _categories["SUVs"] = new List<VehicleInfo>
            {
                new VehicleInfo("Aleutian", "aleutian", 145000),
                new VehicleInfo("Astron", "astron", 92000),
                new VehicleInfo("Baller", "baller", 38000),
                new VehicleInfo("Baller II", "baller2", 42000),
                new VehicleInfo("Baller LE", "baller3", 55000),
                new VehicleInfo("Baller LE LWB", "baller4", 62000),
                new VehicleInfo("Baller ST", "baller7", 85000),
                new VehicleInfo("Baller ST-D", "baller8", 110000),
                new VehicleInfo("Beejay XL", "bjxl", 24000),
                new VehicleInfo("Castigator", "castigator", 115000),
                new VehicleInfo("Cavalcade", "cavalcade", 28000),
                new VehicleInfo("Cavalcade II", "cavalcade2", 34000),
                new VehicleInfo("Cavalcade XL", "cavalcade3", 88000),
                new VehicleInfo("Contender", "contender", 65000),
                new VehicleInfo("Crusader", "crusader", 45000),
                new VehicleInfo("Dorado", "dorado", 58000),
                new VehicleInfo("Dubsta", "dubsta", 65000),
                new VehicleInfo("Dubsta 2", "dubsta2", 75000),
                new VehicleInfo("Dubsta 6x6", "dubsta3", 160000),
                new VehicleInfo("Everon RS", "everon3", 125000),
                new VehicleInfo("FQ2", "fq2", 22000),
                new VehicleInfo("Granger", "granger", 35000),
                new VehicleInfo("Granger 3600LX", "granger2", 150000),
                new VehicleInfo("Gresley", "gresley", 26000),
                new VehicleInfo("Habanero", "habanero", 18000),
                new VehicleInfo("Huntley S", "huntley", 52000),
                new VehicleInfo("I-Wagen", "iwagen", 135000),
                new VehicleInfo("Issi Rallye", "issi8", 90000),
                new VehicleInfo("Jubilee", "jubilee", 220000),
                new VehicleInfo("Landstalker", "landstalker", 30000),
                new VehicleInfo("Landstalker XL", "landstalker2", 72000),
                new VehicleInfo("Mesa", "mesa", 25000),
                new VehicleInfo("Novak", "novak", 95000),
                new VehicleInfo("Patriot", "patriot", 48000),
                new VehicleInfo("Patriot Stretch", "patriot2", 120000),
                new VehicleInfo("Radius", "radi", 16000),
                new VehicleInfo("Rebla GTS", "rebla", 105000),
                new VehicleInfo("Rocoto", "rocoto", 32000),
                new VehicleInfo("Seminole", "seminole", 20000),
                new VehicleInfo("Seminole Frontier", "seminole2", 38000),
                new VehicleInfo("Serrano", "serrano", 25000),
                new VehicleInfo("Squaddie", "squaddie", 80000),
                new VehicleInfo("Toros", "toros", 130000),
                new VehicleInfo("Vivanite", "vivanite", 78000),
                new VehicleInfo("Woodlander", "woodlander", 19000),
                new VehicleInfo("XLS", "xls", 50000)
            };

            // Sports
            _categories["Sports"] = new List<VehicleInfo>
            {
                new VehicleInfo("300R", "r300", 135000),
                new VehicleInfo("10F", "tenf", 165000),
                new VehicleInfo("10F Widebody", "tenf2", 190000),
                new VehicleInfo("9F", "ninef", 75000),
                new VehicleInfo("9F Cabrio", "ninef2", 80000),
                new VehicleInfo("8F Drafter", "drafter", 125000),
                new VehicleInfo("Alpha", "alpha", 48000),
                new VehicleInfo("Banshee", "banshee", 65000),
                new VehicleInfo("Banshee GTS", "banshee3", 140000),
                new VehicleInfo("Bestia GTS", "bestiagts", 95000),
                new VehicleInfo("Blista Compact", "blista2", 150000),
                new VehicleInfo("Buffalo", "buffalo", 35000),
                new VehicleInfo("Buffalo S", "buffalo2", 42000),
                new VehicleInfo("Carbonizzare", "carbonizzare", 85000),
                new VehicleInfo("Comet", "comet2", 60000),
                new VehicleInfo("Comet Retro Custom", "comet3", 125000),
                new VehicleInfo("Comet S2 Cabrio", "comet7", 190000),
                new VehicleInfo("Comet Safari", "comet4", 110000),
                new VehicleInfo("Comet SR", "comet5", 130000),
                new VehicleInfo("Coquette", "coquette", 70000),
                new VehicleInfo("Coquette D10", "coquette4", 175000),
                new VehicleInfo("Coquette D5", "coquette6", 115000),
                new VehicleInfo("Corsita", "corsita", 185000),
                new VehicleInfo("Elegy Retro Custom", "elegy", 145000),
                new VehicleInfo("Elegy RH8", "elegy2", 68000),
                new VehicleInfo("Envisage", "envisage", 210000),
                new VehicleInfo("Feltzer", "feltzer2", 55000),
                new VehicleInfo("Flash GT", "flashgt", 92000),
                new VehicleInfo("Furore GT", "furoregt", 62000),
                new VehicleInfo("Fusilade", "fusilade", 24000),
                new VehicleInfo("Futo", "futo", 18000),
                new VehicleInfo("GB200", "gb200", 88000),
                new VehicleInfo("Hotring Everon", "everon2", 115000),
                new VehicleInfo("Hotring Hellfire", "gauntlet6", 165000),
                new VehicleInfo("Hotring Sabre", "hotring", 95000),
                new VehicleInfo("Imorgon", "imorgon", 160000),
                new VehicleInfo("Issi Sport", "issi7", 78000),
                new VehicleInfo("Itali GTO", "italigto", 220000),
                new VehicleInfo("Itali RSX", "italirsx", 240000),
                new VehicleInfo("Jester", "jester", 50000),
                new VehicleInfo("Jester Classic", "jester3", 105000),
                new VehicleInfo("Jugular", "jugular", 120000),
                new VehicleInfo("Khamelion", "khamelion", 45000),
                new VehicleInfo("Komoda", "komoda", 110000),
                new VehicleInfo("Kuruma", "kuruma", 52000),
                new VehicleInfo("La Coureuse", "coureur", 140000),
                new VehicleInfo("Locust", "locust", 90000),
                new VehicleInfo("Lynx", "lynx", 125000),
                new VehicleInfo("Massacro", "massacro", 65000),
                new VehicleInfo("Neo", "neo", 165000),
                new VehicleInfo("Neon", "neon", 150000),
                new VehicleInfo("Niobe", "niobe", 195000),
                new VehicleInfo("Omnis", "omnis", 85000),
                new VehicleInfo("Omnis E-GT", "omnisegt", 170000),
                new VehicleInfo("Panthere", "panthere", 110000),
                new VehicleInfo("Paragon R", "paragon", 145000),
                new VehicleInfo("Paragon S", "paragon3", 180000),
                new VehicleInfo("Pariah", "pariah", 210000),
                new VehicleInfo("Penumbra", "penumbra", 24000),
                new VehicleInfo("Penumbra FF", "penumbra2", 85000),
                new VehicleInfo("Raiden", "raiden", 135000),
                new VehicleInfo("Rapid GT", "rapidgt", 65000),
                new VehicleInfo("Rapid GT Cabrio", "rapidgt2", 70000),
                new VehicleInfo("Rapid GT X", "rapidgt4", 125000),
                new VehicleInfo("Raptor", "raptor", 45000),
                new VehicleInfo("Revolter", "revolter", 110000),
                new VehicleInfo("Ruston", "ruston", 55000),
                new VehicleInfo("S95", "s95", 0),
                new VehicleInfo("Schafter LWB", "schafter4", 48000),
                new VehicleInfo("Schafter V12", "schafter3", 60000),
                new VehicleInfo("Schlagen GT", "schlagen", 135000),
                new VehicleInfo("Schwartzer", "schwarzer", 28000),
                new VehicleInfo("Sentinel Classic", "sentinel3", 45000),
                new VehicleInfo("Sentinel Classic Widebody", "sentinel4", 78000),
                new VehicleInfo("Sentinel GTS", "sentinel5", 85000),
                new VehicleInfo("Seven-70", "seven70", 125000),
                new VehicleInfo("SM722", "sm722", 195000),
                new VehicleInfo("Specter", "specter", 110000),
                new VehicleInfo("Specter Custom", "specter2", 140000),
                new VehicleInfo("Stinger TT", "stingertt", 220000),
                new VehicleInfo("Stirling GT", "feltzer3", 90000),
                new VehicleInfo("Streiter", "streiter", 55000),
                new VehicleInfo("Sugoi", "sugoi", 65000),
                new VehicleInfo("Sultan", "sultan", 32000),
                new VehicleInfo("Sultan Classic", "sultan2", 82000),
                new VehicleInfo("Surano", "surano", 50000),
                new VehicleInfo("Tampa Drift", "tampa2", 88000),
                new VehicleInfo("Tropos Rallye", "tropos", 75000),
                new VehicleInfo("V-STR", "vstr", 135000),
                new VehicleInfo("Verlierer", "verlierer2", 90000),
                new VehicleInfo("Veto Classic", "veto", 12000),
                new VehicleInfo("Veto Moderne", "veto2", 15000)
            };

            // Sports Classics
            _categories["Sports Classics"] = new List<VehicleInfo>
            {
                new VehicleInfo("190z", "z190", 88000),
                new VehicleInfo("Ardent", "ardent", 92000),
                new VehicleInfo("Astrale", "astrale", 65000),
                new VehicleInfo("Casco", "casco", 110000),
                new VehicleInfo("Cheburek", "cheburek", 14000),
                new VehicleInfo("Cheetah Classic", "cheetah2", 145000),
                new VehicleInfo("Coquette Classic", "coquette2", 75000),
                new VehicleInfo("Coquette D1", "coquette5", 130000),
                new VehicleInfo("Deluxo", "deluxo", 250000),
                new VehicleInfo("Dynasty", "dynasty", 18000),
                new VehicleInfo("Fagaloa", "fagaloa", 26000),
                new VehicleInfo("Franken Stange", "btype2", 90000),
                new VehicleInfo("GT500", "gt500", 120000),
                new VehicleInfo("GT750", "gt750", 140000),
                new VehicleInfo("Infernus Classic", "infernus2", 150000),
                new VehicleInfo("Itali Classic", "itali2", 135000),
                new VehicleInfo("JB 700", "jb700", 85000),
                new VehicleInfo("JB 700W", "jb7002", 115000),
                new VehicleInfo("Mamba", "mamba", 95000),
                new VehicleInfo("Manana", "manana", 12000),
                new VehicleInfo("Michelli GT", "michelli", 68000),
                new VehicleInfo("Monroe", "monroe", 120000),
                new VehicleInfo("Nebula Turbo", "nebula", 38000),
                new VehicleInfo("Peyote", "peyote", 16000),
                new VehicleInfo("Peyote Custom", "peyote3", 45000),
                new VehicleInfo("Pigalle", "pigalle", 28000),
                new VehicleInfo("Rapid GT Classic", "rapidgt3", 85000),
                new VehicleInfo("Retinue", "retinue", 42000),
                new VehicleInfo("Retinue MK II", "retinue2", 55000),
                new VehicleInfo("Roosevelt", "btype", 160000),
                new VehicleInfo("Roosevelt Valor", "btype3", 185000),
                new VehicleInfo("Savestra", "savestra", 72000),
                new VehicleInfo("Stinger", "stinger", 115000),
                new VehicleInfo("Stinger GT", "stingergt", 130000),
                new VehicleInfo("Stromberg", "stromberg", 260000),
                new VehicleInfo("Swinger", "swinger", 110000),
                new VehicleInfo("Toreador", "toreador", 320000),
                new VehicleInfo("Torero", "torero", 145000),
                new VehicleInfo("Tornado", "tornado", 14000),
                new VehicleInfo("Tornado Cabrio", "tornado2", 18000),
                new VehicleInfo("Tornado Custom", "tornado5", 48000),
                new VehicleInfo("Tornado Mariachi", "tornado4", 35000),
                new VehicleInfo("Tornado Rat Rod", "tornado6", 26000),
                new VehicleInfo("Turismo Classic", "turismo2", 140000),
                new VehicleInfo("Uranus Lozspeed", "uranus", 22000),
                new VehicleInfo("Viseris", "viseris", 85000),
                new VehicleInfo("Z-Type", "ztype", 450000),
                new VehicleInfo("Zion Classic", "zion3", 42000)
            };

            // Super
            _categories["Super"] = new List<VehicleInfo>
            {
                new VehicleInfo("811", "pfister811", 195000),
                new VehicleInfo("Adder", "adder", 250000),
                new VehicleInfo("Autarch", "autarch", 240000),
                new VehicleInfo("Banshee 900R", "banshee2", 160000),
                new VehicleInfo("Bullet", "bullet", 110000),
                new VehicleInfo("Champion", "champion", 280000),
                new VehicleInfo("Cheetah", "cheetah", 140000),
                new VehicleInfo("Cyclone", "cyclone", 210000),
                new VehicleInfo("Deveste Eight", "deveste", 310000),
                new VehicleInfo("Emerus", "emerus", 320000),
                new VehicleInfo("Entity MT", "entity3", 335000),
                new VehicleInfo("Entity XF", "entityxf", 180000),
                new VehicleInfo("Entity XXR", "entity2", 290000),
                new VehicleInfo("ETR1", "sheava", 195000),
                new VehicleInfo("FMJ", "fmj", 210000),
                new VehicleInfo("FMJ MK V", "fmj2", 245000),
                new VehicleInfo("Furia", "furia", 280000),
                new VehicleInfo("GP1", "gp1", 175000),
                new VehicleInfo("Ignus", "ignus", 310000),
                new VehicleInfo("Infernus", "infernus", 135000),
                new VehicleInfo("Itali GTB", "italigtb", 170000),
                new VehicleInfo("Itali GTB Custom", "italigtb2", 210000),
                new VehicleInfo("Krieger", "krieger", 325000),
                new VehicleInfo("LM87", "lm87", 290000),
                new VehicleInfo("Luiva", "luiva", 315000),
                new VehicleInfo("Nero", "nero", 220000),
                new VehicleInfo("Nero Custom", "nero2", 265000),
                new VehicleInfo("Osiris", "osiris", 195000),
                new VehicleInfo("Penetrator", "penetrator", 115000),
                new VehicleInfo("Pipistrello", "pipistrello", 340000),
                new VehicleInfo("Reaper", "reaper", 160000),
                new VehicleInfo("Re-7B", "le7b", 260000),
                new VehicleInfo("Rocket Voltic", "voltic2", 150000),
                new VehicleInfo("S80RR", "s80", 275000),
                new VehicleInfo("Scramjet", "scramjet", 280000),
                new VehicleInfo("SC1", "sc1", 165000),
                new VehicleInfo("Sultan RS", "sultanrs", 120000),
                new VehicleInfo("Suzume", "suzume", 310000),
                new VehicleInfo("T20", "t20", 220000),
                new VehicleInfo("Taipan", "taipan", 185000),
                new VehicleInfo("Tempesta", "tempesta", 150000),
                new VehicleInfo("Tezeract", "tezeract", 295000),
                new VehicleInfo("Thrax", "thrax", 285000),
                new VehicleInfo("Tigon", "tigon", 230000),
                new VehicleInfo("Torero XO", "torero2", 320000),
                new VehicleInfo("Turismo Omaggio", "turismo3", 275000),
                new VehicleInfo("Turismo R", "turismor", 130000),
                new VehicleInfo("Tyrant", "tyrant", 215000),
                new VehicleInfo("Tyrus", "tyrus", 245000),
                new VehicleInfo("Vacca", "vacca", 115000),
                new VehicleInfo("Vagner", "vagner", 260000),
                new VehicleInfo("Virtue", "virtue", 320000),
                new VehicleInfo("Visione", "visione", 245000),
                new VehicleInfo("Voltic", "voltic", 85000),
                new VehicleInfo("X-Treme", "xtreme", 290000),
                new VehicleInfo("X80 Proto", "prototipo", 350000),
                new VehicleInfo("XA-21", "xa21", 235000),
                new VehicleInfo("Zeno", "zeno", 280000),
                new VehicleInfo("Zentorno", "zentorno", 145000),
                new VehicleInfo("Zorrusso", "zorrusso", 190000)
            };

            // Off-Road
            _categories["Off-Road"] = new List<VehicleInfo>
            {
                new VehicleInfo("Bifta", "bifta", 14000),
                new VehicleInfo("Blazer", "blazer", 6500),
                new VehicleInfo("Blazer Aqua", "blazer5", 42000),
                new VehicleInfo("Blazer Hot Rod", "blazer3", 11000),
                new VehicleInfo("Blazer Street", "blazer4", 9500),
                new VehicleInfo("Bodhi", "bodhi2", 12000),
                new VehicleInfo("Boor", "boor", 48000),
                new VehicleInfo("Brawler", "brawler", 75000),
                new VehicleInfo("Buggy Raid", "trophytruck2", 68000),
                new VehicleInfo("Buggy Ramp", "dune4", 250000),
                new VehicleInfo("Caracara 4x4", "caracara2", 85000),
                new VehicleInfo("Draugur", "draugur", 92000),
                new VehicleInfo("Dune Buggy", "dune", 16000),
                new VehicleInfo("Dune Fav", "dune3", 38000),
                new VehicleInfo("Duneloader", "dloader", 15000),
                new VehicleInfo("Everon", "everon", 78000),
                new VehicleInfo("Firebolt ASP", "firebolt", 55000),
                new VehicleInfo("Freecrawler", "freecrawler", 42000),
                new VehicleInfo("Guardian", "guardian", 95000),
                new VehicleInfo("Hellion", "hellion", 35000),
                new VehicleInfo("Injection", "bfinjection", 22000),
                new VehicleInfo("Insurgent", "insurgent2", 180000),
                new VehicleInfo("Kalahari", "kalahari", 9000),
                new VehicleInfo("Kamacho", "kamacho", 64000),
                new VehicleInfo("Liberator", "monster", 130000),
                new VehicleInfo("Marshall", "marshall", 135000),
                new VehicleInfo("MonstroCiti", "monstroCiti", 82000),
                new VehicleInfo("Nightshark", "nightshark", 195000),
                new VehicleInfo("Outlaw", "outlaw", 52000),
                new VehicleInfo("Patriot Mit-Spec", "patriot3", 110000),
                new VehicleInfo("Rancher XL", "rancherxl", 26000),
                new VehicleInfo("Ratel", "ratel", 45000),
                new VehicleInfo("Rebel", "rebel2", 18000),
                new VehicleInfo("Rusty Rebel", "rebel", 9500),
                new VehicleInfo("Riata", "riata", 62000),
                new VehicleInfo("Sandking SWB", "sandking2", 42000),
                new VehicleInfo("Sandking XL", "sandking", 48000),
                new VehicleInfo("Space Docker", "dune2", 150000),
                new VehicleInfo("Terminus", "terminus", 98000),
                new VehicleInfo("Trophy Truck", "trophytruck", 68000),
                new VehicleInfo("Vagrant", "vagrant", 58000),
                new VehicleInfo("Verus", "verus", 11000),
                new VehicleInfo("Walton L35", "l35", 45000),
                new VehicleInfo("Walton L35 Série", "l352", 38000),
                new VehicleInfo("Walton L35 Drift", "driftl352", 65000),
                new VehicleInfo("Winky", "winky", 16000),
                new VehicleInfo("Yosemite 1500", "yosemite1500", 44000),
                new VehicleInfo("Yosemite Rancher", "yosemite3", 55000),
                new VehicleInfo("Zhaba", "zhaba", 115000)
            };

            // BMX
            _categories["BMX"] = new List<VehicleInfo>
            {
                new VehicleInfo("BMX", "bmx", 350),
                new VehicleInfo("Cruiser", "cruiser", 400),
                new VehicleInfo("Endurex", "tribike2", 2500),
                new VehicleInfo("Fixter", "fixter", 500),
                new VehicleInfo("Inductor", "inductor", 4500),
                new VehicleInfo("Inductor Junk Energy", "inductor2", 5000),
                new VehicleInfo("Scorcher", "scorcher", 650),
                new VehicleInfo("Tri-Cycles", "tribike3", 2500),
                new VehicleInfo("Whippet", "tribike", 2500)
            };

            // Motorcycles
            _categories["Motorcycles"] = new List<VehicleInfo>
            {
                new VehicleInfo("Akuma", "akuma", 12000),
                new VehicleInfo("Avarus", "avarus", 24000),
                new VehicleInfo("Bagger", "bagger", 16000),
                new VehicleInfo("Bati 801", "bati", 25000),
                new VehicleInfo("Bati 801RR", "bati2", 25000),
                new VehicleInfo("BF400", "bf400", 18000),
                new VehicleInfo("Carbon RS", "carbonrs", 32000),
                new VehicleInfo("Chimera", "chimera", 45000),
                new VehicleInfo("Cliffhanger", "cliffhanger", 22000),
                new VehicleInfo("Daemon", "daemon2", 14000),
                new VehicleInfo("Defiler", "defiler", 28000),
                new VehicleInfo("Diabolus", "diablous", 15000),
                new VehicleInfo("Diabolus Custom", "diablous2", 55000),
                new VehicleInfo("Double-T", "double", 22000),
                new VehicleInfo("Enduro", "enduro", 14000),
                new VehicleInfo("Esskey", "esskey", 9500),
                new VehicleInfo("Faggio", "faggio2", 3000),
                new VehicleInfo("Faggio Mod", "faggio3", 7500),
                new VehicleInfo("Faggio Sport", "faggio", 4500),
                new VehicleInfo("FCR 1000", "fcr", 18000),
                new VehicleInfo("FCR 1000 Custom", "fcr2", 60000),
                new VehicleInfo("Gargoyle", "gargoyle", 26000),
                new VehicleInfo("Hakuchou", "hakuchou", 45000),
                new VehicleInfo("Hakuchou Drag", "hakuchou2", 82000),
                new VehicleInfo("Hexer", "hexer", 15000),
                new VehicleInfo("Innovation", "innovation", 30000),
                new VehicleInfo("Lectro", "lectro", 65000),
                new VehicleInfo("Manchez", "manchez", 16000),
                new VehicleInfo("Manchez Scout", "manchez2", 24000),
                new VehicleInfo("Nemesis", "nemesis", 11000),
                new VehicleInfo("Nightblade", "nightblade", 35000),
                new VehicleInfo("PCJ600", "pcj", 9000),
                new VehicleInfo("Powersurge", "powersurge", 62000),
                new VehicleInfo("Rampant Rocket Tricycle", "rrocket", 92000),
                new VehicleInfo("Rat Bike", "ratbike", 7000),
                new VehicleInfo("Reever", "reever", 85000),
                new VehicleInfo("Ruffian", "ruffian", 11000),
                new VehicleInfo("Sanchez", "sanchez2", 15000),
                new VehicleInfo("Sanchez Color", "sanchez", 15000),
                new VehicleInfo("Sanctus", "sanctus", 110000),
                new VehicleInfo("Shinobi", "shinobi", 145000),
                new VehicleInfo("Shotaro", "shotaro", 320000),
                new VehicleInfo("Sovereign", "sovereign", 45000),
                new VehicleInfo("Stryder", "stryder", 35000),
                new VehicleInfo("Thrust", "thrust", 18000),
                new VehicleInfo("Vader", "vader", 13000),
                new VehicleInfo("Vindicator", "vindicator", 68000),
                new VehicleInfo("Vortex", "vortex", 28000),
                new VehicleInfo("Wolfsbane", "wolfsbane", 12000),
                new VehicleInfo("Zombie Bobber", "zombiea", 16000),
                new VehicleInfo("Zombie Chopper", "zombieb", 19000)
            };
        }

        /// <summary>
        /// Runs in this order every frame: marker and prompt near the office, then the test timer,
        /// then menu input and drawing. Because the timer runs first, a test that ends this frame
        /// does its fade and teleport before any menu work.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            // With no player ped the whole frame is skipped, including menu drawing and control
            // blocking.
            Ped player = Game.Player?.Character;
            if (player == null) return;

            // Traitement proche du marqueur (Affichage 3D du cylindre et notification)
            if (Vector3.Distance(player.Position, MarkerPos) < 25.0f && !_isTesting)
            {
                // Drawn only within 25 units and hidden during a test. Z is lowered by 0.95 so the
                // marker sits at ground level below the stored point. It is 1.5 by 1.5 wide and
                // 0.4 tall, in the header's blue at alpha 150.
                Function.Call(Hash.DRAW_MARKER, 1, MarkerPos.X, MarkerPos.Y, MarkerPos.Z - 0.95f, 0f, 0f, 0f, 0f, 0f, 0f, 1.5f, 1.5f, 0.4f, 0, 110, 220, 150, false, false, 2, false, null, null, false);

                // The 2.0 radius must stay equal to the one in OnKeyDown, or the hint would show
                // where E does nothing (or the reverse).
                if (Vector3.Distance(player.Position, MarkerPos) < 2.0f && !_menuOpen && !_actionPromptOpen)
                {
                    // Posted for 200 ms but re-posted every frame while the conditions hold, so it
                    // disappears shortly after the player steps away or opens the menu.
                    GTA.UI.Screen.ShowSubtitle("Push E to open the Car Dealership", 200);
                }
            }

            // Surveiller la fin du test routier
            if (_isTesting)
            {
                // Runs before menu handling. It can end the test, which fades the screen and
                // suspends the script with Script.Wait.
                HandleTestLogic(player);
            }

            // Bloquer les contrôles du jeu lorsque les menus s'affichent
            if (_menuOpen || _actionPromptOpen)
            {
                // Showing the cursor and disabling controls apply to the current frame only, so
                // both are repeated every tick. Disabling control 24 stops the left click from
                // attacking. The menu code therefore reads that button through the
                // IS_DISABLED_CONTROL_* calls, which still report it.
                Function.Call(Hash.SET_MOUSE_CURSOR_THIS_FRAME);
                Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 1, true);  // Vision Caméra X
                Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 2, true);  // Vision Caméra Y
                Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 24, true); // Clic gauche souris (Attaque)
                Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 142, true); // Attaque de mêlée alternative
                Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 257, true); // Attaque 2

                if (_menuOpen)
                {
                    // Counts rows in the current view: category names when none is selected,
                    // otherwise that category's vehicles.
                    int itemsCount = _selectedCategory == null ? _categories.Keys.Count : _categories[_selectedCategory].Count;
                    // The wheel is captured only when the list can scroll. With ten or fewer rows,
                    // as in BMX with 9 entries, it keeps its normal game function.
                    if (itemsCount > MaxItemsDisplayed)
                    {
                        // 14 = molette suivante, 15 = molette précédente
                        Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 14, true);
                        Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 15, true);

                        // Only one step per frame is taken, and scrolling down has priority if
                        // both are reported in the same frame.
                        if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 14))
                        {
                            // Upper clamp. With 13 categories the index stops at 3, which shows
                            // categories 3 through 12 in the ten slots.
                            if (_scrollIndex < itemsCount - MaxItemsDisplayed) _scrollIndex++;
                        }
                        else if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 15))
                        {
                            if (_scrollIndex > 0) _scrollIndex--;
                        }
                    }
                }

                // The menu is drawn before the prompt. When a click in the menu opens the prompt,
                // DrawMainMenu returns and the prompt is drawn from the next tick on.
                if (_menuOpen) DrawMainMenu();
                if (_actionPromptOpen) DrawActionPrompt();
            }
        }

        /// <summary>
        /// Handles E to open the menu and F to end a test. Both first require a player ped, like
        /// OnTick.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            Ped player = Game.Player?.Character;
            if (player == null) return;

            // Ouverture de l'IHM
            if (e.KeyCode == Keys.E)
            {
                // E opens the menu only within the same 2-unit radius that OnTick uses for the
                // hint, only when no test is running, and only when no menu is already open.
                if (Vector3.Distance(player.Position, MarkerPos) < 2.0f && !_isTesting && !_menuOpen && !_actionPromptOpen)
                {
                    // Each opening starts at the top of the category list with no vehicle chosen
                    // and no drag in progress, whatever state the last session left.
                    _selectedCategory = null;
                    _selectedVehicle = null;
                    _scrollIndex = 0;
                    _isDraggingScrollbar = false;
                    _menuOpen = true;
                }
            }

            // Mettre fin au test manuellement
            if (e.KeyCode == Keys.F && _isTesting)
            {
                // Ending a test with F runs the same delete, fade and teleport as a timeout.
                EndVehicleTest(player);
            }
        }
        
        #region Dessin IHM

        /// <summary>
        /// Draws and handles one frame of the list menu in normalized screen coordinates, where
        /// rectangles are given by their centre. The panel is centred at (0.25, 0.45) and is 0.22
        /// by 0.6, so it spans 0.15 to 0.75 vertically. Drawing and clicks are handled in a single
        /// pass. A click that changes the view returns at once, so the rest of the old view is not
        /// drawn that frame.
        /// </summary>
        private void DrawMainMenu()
        {
            // Dimensions du panneau central
            float panelX = 0.25f;
            float panelY = 0.45f;
            float panelW = 0.22f;
            float panelH = 0.6f;

            // Cadre principal sombre moderne
            DrawRect(panelX, panelY, panelW, panelH, BgColor);
            
            // Bandeau d'en-tête bleu vif
            DrawRect(panelX, panelY - 0.28f, panelW, 0.05f, HeaderColor);
            // Header text is placed 0.015 above the header bar's centre, because DrawText takes
            // the top of the text and the bar's y is its centre.
            DrawText("Car Dealership", panelX, panelY - 0.295f, 0.45f, Color.White, true);

            // listY is 0.22. Rows start at 0.25 and are spaced 0.046 apart with a height of 0.042,
            // leaving a 0.004 gap. The tenth row is centred at 0.664 and ends at 0.685.
            float listY = panelY - 0.23f;

            // --- LOGIQUE DU SCROLLBAR ---
            bool isMouseDown = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_PRESSED, 0, 24);
            // isMouseDown is true on every frame the button is held, which keeps a drag going.
            // isMouseJustPressed is true only on the first frame of a press, so holding the button
            // triggers a click once.
            bool isMouseJustPressed = Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24);

            // Releasing the button anywhere ends the drag, even if the cursor has left the bar.
            if (!isMouseDown)
            {
                _isDraggingScrollbar = false;
            }

            // scrollbarX = 0.25 + 0.11 - 0.004 - 0.003 = 0.353. That puts the 0.008-wide bar 0.003
            // inside the panel's right edge at 0.36.
            float scrollbarW = 0.008f;
            // La barre est alignée à droite de la boîte de dessin du menu
            float scrollbarX = panelX + panelW / 2f - scrollbarW / 2f - 0.003f;
            
            // Positionnement et hauteur de la piste de scroll
            float trackY = listY + 0.235f;
            // trackY = 0.455 and trackH = 0.46, so the track spans 0.225 to 0.685. Its bottom
            // lines up with the bottom of the tenth row.
            float trackH = 0.46f;

            // Category view. The else branch is the vehicle view; the close button below is shared
            // by both.
            if (_selectedCategory == null)
            {
                // --- Déploiement des Catégories ---
                var categoryNames = _categories.Keys.ToList();

                // Dessiner le Scrollbar s'il y a plus de 10 catégories
                if (categoryNames.Count > MaxItemsDisplayed)
                {
                    // Piste de fond (gris très sombre)
                    DrawRect(scrollbarX, trackY, scrollbarW, trackH, ScrollTrackColor);

                    // Calcul proportionnel de la longueur et de la position du curseur
                    float ratio = (float)MaxItemsDisplayed / categoryNames.Count;
                    // Thumb length is the track length times the visible fraction. For 13
                    // categories, 10/13 of 0.46 gives about 0.354.
                    float thumbH = trackH * ratio;
                    // Always at least 1 here, because this block only runs for more than ten
                    // entries, so the division on the next line cannot divide by zero.
                    int maxOffset = categoryNames.Count - MaxItemsDisplayed;
                    // 0 at the top of the list and 1 at the last scroll position.
                    float offsetRatio = (float)_scrollIndex / maxOffset;
                    
                    // Bounds for the thumb's centre that keep the whole thumb inside the track.
                    // With thumbH 0.354 they are 0.225 + 0.177 = 0.402 and 0.685 - 0.177 = 0.508.
                    float thumbMinY = trackY - trackH / 2f + thumbH / 2f;
                    float thumbMaxY = trackY + trackH / 2f - thumbH / 2f;
                    // Linear placement. At index 3 of 3 the thumb centre is 0.508; at index 0 it
                    // is 0.402.
                    float thumbY = thumbMinY + offsetRatio * (thumbMaxY - thumbMinY);

                    // Logique Drag & Frappe
                    bool isHoveringThumb = IsMouseHovering(scrollbarX, thumbY, scrollbarW * 2f, thumbH);
                    // Both hit boxes are twice the bar's width. A press anywhere on the track
                    // starts a drag, and the drag code then moves the thumb so its centre follows
                    // the cursor.
                    bool isHoveringTrack = IsMouseHovering(scrollbarX, trackY, scrollbarW * 2f, trackH);

                    if ((isHoveringThumb || isHoveringTrack) && isMouseJustPressed)
                    {
                        // Set before the row loop, so the same press cannot also select a row or
                        // hit the close button this frame.
                        _isDraggingScrollbar = true;
                    }

                    if (_isDraggingScrollbar)
                    {
                        // Same cursor control that IsMouseHovering reads, in the same 0..1 space
                        // as the thumb bounds.
                        float mouseScreenY = Function.Call<float>(Hash.GET_CONTROL_NORMAL, 0, 240);
                        // Maps the cursor onto the thumb's centre range and clamps it to 0..1.
                        // With the cursor at 0.43: (0.43 - 0.402) / 0.106 ≈ 0.26, times 3 is 0.79,
                        // which rounds to index 1. A cursor above the track gives 0.
                        float drag = (mouseScreenY - thumbMinY) / (thumbMaxY - thumbMinY);
                        drag = Math.Max(0f, Math.Min(1f, drag));
                        // Because drag is clamped, the result always stays within 0..maxOffset.
                        _scrollIndex = (int)Math.Round(drag * maxOffset);
                    }

                    // Dessiner le curseur de la barre
                    DrawRect(scrollbarX, thumbY, scrollbarW, thumbH, (_isDraggingScrollbar || isHoveringThumb) ? ScrollThumbHoverColor : ScrollThumbColor);
                }

                // Calcul du centrage/recalage du bloc horizontal en fonction de la présence de la barre
                float blockW = categoryNames.Count > MaxItemsDisplayed ? panelW - 0.022f : panelW - 0.01f;
                // With a scrollbar, the rows are 0.198 wide and centred at 0.245, so their right
                // edge at 0.344 stays clear of the bar's hit area, which starts at 0.345. Without
                // one, they are 0.21 wide and centred on the panel.
                float blockX = categoryNames.Count > MaxItemsDisplayed ? panelX - 0.005f : panelX;

                // Dessiner un nombre réduit de catégories dans l'écran (Max 10)
                int limit = Math.Min(_scrollIndex + MaxItemsDisplayed, categoryNames.Count);
                // Screen slot 0..9 of the row being drawn, while i is its index in the list.
                int displayIdx = 0;

                // Draws at most ten rows starting at _scrollIndex. limit stops at the list's end,
                // so the last page can never read past the list.
                for (int i = _scrollIndex; i < limit; i++)
                {
                    string cat = categoryNames[i];
                    float itemY = listY + 0.03f + displayIdx * 0.046f;
                    float itemH = 0.042f;
                    // Uses the same centre, width and height as the rectangle drawn for the row,
                    // so the hover test matches what is shown.
                    bool isHovering = IsMouseHovering(blockX, itemY, blockW, itemH);

                    // Bloc interactif
                    DrawRect(blockX, itemY, blockW, itemH, isHovering ? HoverColor : ButtonColor);
                    // DrawText takes the top of the text, so lifting the label by 0.013 from the
                    // row centre puts it near the middle of the 0.042-tall row.
                    DrawText(cat, blockX, itemY - 0.013f, 0.3f, isHovering ? Color.Black : Color.White, true);

                    // Interaction clic sélection catégorie
                    if (isHovering && isMouseJustPressed && !_isDraggingScrollbar)
                    {
                        // The index is reset because the old one belongs to the other list. Index
                        // 3 of the category list would open BMX at its fourth vehicle.
                        _selectedCategory = cat;
                        _scrollIndex = 0;
                        // Wait suspends this script for about 150 ms, so for those frames neither
                        // the menu nor the control blocking is applied. The return then skips the
                        // rest of this frame, and the new view is first drawn on the next tick.
                        Script.Wait(150);
                        return;
                    }
                    displayIdx++;
                }
            }
            else
            {
                // --- Déploiement des véhicules de la catégorie ---
                var vehiclesInCat = _categories[_selectedCategory];

                // Bouton retour aux catégories principales
                DrawText($"Back to categories", panelX, listY - 0.02f, 0.25f, Color.LightGray, true);
                // The hit box is centred at 0.205 and is 0.025 tall, covering the label drawn from
                // its top at 0.2. It is tested before the scrollbar and rows, so this click is
                // handled first.
                bool backHover = IsMouseHovering(panelX, listY - 0.015f, panelW - 0.01f, 0.025f);
                if (backHover && isMouseJustPressed)
                {
                    // Goes back to the category list at its top. The category that was open is not
                    // remembered.
                    _selectedCategory = null;
                    _scrollIndex = 0;
                    Script.Wait(150);
                    return;
                }

                // Dessiner le Scrollbar pour les véhicules s'il y en a plus de 10
                if (vehiclesInCat.Count > MaxItemsDisplayed)
                {
                    // Same scrollbar logic as the category view, driven by the vehicle count. For
                    // Sedans, with 36 entries, the ratio is 10/36, the thumb is about 0.128 tall
                    // and maxOffset is 26.
                    DrawRect(scrollbarX, trackY, scrollbarW, trackH, ScrollTrackColor);

                    float ratio = (float)MaxItemsDisplayed / vehiclesInCat.Count;
                    float thumbH = trackH * ratio;
                    // At least 1 inside this block, for the same reason as in the category branch.
                    int maxOffset = vehiclesInCat.Count - MaxItemsDisplayed;
                    float offsetRatio = (float)_scrollIndex / maxOffset;
                    
                    float thumbMinY = trackY - trackH / 2f + thumbH / 2f;
                    float thumbMaxY = trackY + trackH / 2f - thumbH / 2f;
                    // Thumb centre moves between 0.289 and 0.621 for a 0.128 thumb on this track.
                    float thumbY = thumbMinY + offsetRatio * (thumbMaxY - thumbMinY);

                    bool isHoveringThumb = IsMouseHovering(scrollbarX, thumbY, scrollbarW * 2f, thumbH);
                    bool isHoveringTrack = IsMouseHovering(scrollbarX, trackY, scrollbarW * 2f, trackH);

                    if ((isHoveringThumb || isHoveringTrack) && isMouseJustPressed)
                    {
                        _isDraggingScrollbar = true;
                    }

                    if (_isDraggingScrollbar)
                    {
                        float mouseScreenY = Function.Call<float>(Hash.GET_CONTROL_NORMAL, 0, 240);
                        float drag = (mouseScreenY - thumbMinY) / (thumbMaxY - thumbMinY);
                        drag = Math.Max(0f, Math.Min(1f, drag));
                        // With maxOffset 26, the drag fraction 0.5 gives 13, and each index step
                        // moves the cursor about 0.013 of the screen height.
                        _scrollIndex = (int)Math.Round(drag * maxOffset);
                    }

                    DrawRect(scrollbarX, thumbY, scrollbarW, thumbH, (_isDraggingScrollbar || isHoveringThumb) ? ScrollThumbHoverColor : ScrollThumbColor);
                }

                // Recalage horizontal
                float blockW = vehiclesInCat.Count > MaxItemsDisplayed ? panelW - 0.022f : panelW - 0.01f;
                // Same narrowing and left shift as the category rows, so vehicle rows also stay
                // clear of the bar.
                float blockX = vehiclesInCat.Count > MaxItemsDisplayed ? panelX - 0.005f : panelX;

                // Dessiner le lot limité de 10 véhicules
                int limit = Math.Min(_scrollIndex + MaxItemsDisplayed, vehiclesInCat.Count);
                int displayIdx = 0;

                // Same ten-row window over the vehicle list, starting at the shared _scrollIndex.
                for (int i = _scrollIndex; i < limit; i++)
                {
                    var veh = vehiclesInCat[i];
                    float itemY = listY + 0.03f + displayIdx * 0.046f;
                    float itemH = 0.042f;
                    
                    bool isHovering = IsMouseHovering(blockX, itemY, blockW, itemH);

                    DrawRect(blockX, itemY, blockW, itemH, isHovering ? HoverColor : ButtonColor);
                    
                    // N0 adds group separators and drops decimals using the current culture. In
                    // en-US, 12500 is shown as 12,500.
                    string priceStr = $"{veh.Name} ({veh.Price:N0}$)";
                    Color txtColor = isHovering ? Color.Black : Color.White;
                    // Drawn left-aligned rather than centred. x = blockX - blockW/2.2, which puts
                    // the text just inside the row's left edge: 0.155 against an edge of 0.146
                    // when the scrollbar is shown.
                    DrawText(priceStr, blockX - (blockW / 2.2f), itemY - 0.013f, 0.28f, txtColor, false);

                    if (isHovering && isMouseJustPressed && !_isDraggingScrollbar)
                    {
                        // Hands off to the prompt. _selectedCategory and _scrollIndex are kept, so
                        // the prompt's Back option returns to the same list position.
                        _selectedVehicle = veh;
                        _menuOpen = false;
                        _actionPromptOpen = true;
                        Script.Wait(150);
                        return;
                    }
                    displayIdx++;
                }
            }

            // Fermeture de l'interface
            float closeBtnY = panelY + 0.27f;
            // The close button is centred at 0.72 and is 0.035 tall, just above the panel's bottom
            // at 0.75. It is only reached when no click returned earlier this frame.
            bool closeHover = IsMouseHovering(panelX, closeBtnY, panelW - 0.01f, 0.035f);
            DrawRect(panelX, closeBtnY, panelW - 0.01f, 0.035f, closeHover ? Color.Red : Color.FromArgb(150, 80, 20, 20));
            DrawText("Fermer", panelX, closeBtnY - 0.011f, 0.26f, Color.White, true);
            // Closing clears only _menuOpen. The old category and scroll position stay in the
            // fields until the next E press resets them.
            if (closeHover && isMouseJustPressed && !_isDraggingScrollbar)
            {
                _menuOpen = false;
            }
        }

        /// <summary>
        /// Draws the small prompt centred on screen and acts on one left click per frame. The Buy,
        /// Test and Back hit boxes do not overlap, so a click triggers at most one branch. A click
        /// outside all three leaves the prompt open.
        /// </summary>
        private void DrawActionPrompt()
        {
            // Guards against the prompt flag being set without a vehicle, which would otherwise
            // throw on Name below.
            if (_selectedVehicle == null) return;

            // Panneau réduit pour le choix de l'action
            float panelX = 0.5f;
            float panelY = 0.5f;

            DrawRect(panelX, panelY, 0.30f, 0.20f, BgColor);
            DrawRect(panelX, panelY - 0.075f, 0.30f, 0.04f, HeaderColor);
            // ToUpper uses the current culture, so accented labels such as "Série" are upper-cased
            // with their accents.
            DrawText(_selectedVehicle.Name.ToUpper(), panelX, panelY - 0.09f, 0.38f, Color.White, true);

            float optBtnY = panelY + 0.01f;
            
            // Buy hit box spans x 0.375 to 0.485 and y 0.49 to 0.53, the same centre and size as
            // its rectangle.
            bool buyHover = IsMouseHovering(panelX - 0.07f, optBtnY, 0.11f, 0.04f);
            DrawRect(panelX - 0.07f, optBtnY, 0.11f, 0.04f, buyHover ? HoverColor : ButtonColor);
            DrawText($"Buy ({_selectedVehicle.Price:N0}$)", panelX - 0.07f, optBtnY - 0.012f, 0.24f, buyHover ? Color.Black : Color.White, true);

            // Test hit box spans x 0.515 to 0.625, mirrored on the right of the centre. The gap
            // between the two buttons is 0.03.
            bool testHover = IsMouseHovering(panelX + 0.07f, optBtnY, 0.11f, 0.04f);
            DrawRect(panelX + 0.07f, optBtnY, 0.11f, 0.04f, testHover ? Color.Orange : ButtonColor);
            DrawText("Test (2 min)", panelX + 0.07f, optBtnY - 0.012f, 0.24f, testHover ? Color.Black : Color.White, true);

            // The Back label's top is at 0.555, while its hover box is centred 0.01 lower at
            // 0.565, so the box covers the text that hangs down from that top.
            float backBtnY = panelY + 0.055f;
            bool backHover = IsMouseHovering(panelX, panelY + 0.065f, 0.25f, 0.025f);
            DrawText("Back to model selection", panelX, backBtnY, 0.22f, backHover ? Color.Red : Color.Gray, true);

            // Détection des clics sur le sous-menu
            if (Function.Call<bool>(Hash.IS_DISABLED_CONTROL_JUST_PRESSED, 0, 24))
            {
                // The prompt reads the press itself instead of taking isMouseJustPressed from
                // DrawMainMenu, because only one of the two draws runs while the prompt is open.
                if (buyHover)
                {
                    // The prompt flag is cleared before the purchase, so the player is back in
                    // free play even when the purchase is refused.
                    _actionPromptOpen = false;
                    BuyVehicle(_selectedVehicle);
                }
                else if (testHover)
                {
                    // Cleared before the test starts. StartVehicleTest may return without spawning
                    // anything, which also leaves the player in free play.
                    _actionPromptOpen = false;
                    StartVehicleTest(_selectedVehicle);
                }
                else if (backHover)
                {
                    // Returns to the list menu with the selected category and scroll index
                    // unchanged.
                    _actionPromptOpen = false;
                    _menuOpen = true;
                }
            }
        }
        #endregion

        #region Actions d'achat et lot

        /// <summary>
        /// Checks funds first, then loads the model, then deducts the price and spawns the car. The
        /// comparison uses &lt;, so a player holding exactly the price can buy.
        /// </summary>
        private void BuyVehicle(VehicleInfo vehData)
        {
            if (Game.Player.Money < vehData.Price)
            {
                GTA.UI.Notification.PostTicker("~r~Error : You don't have enough money !", true, true);
                return;
            }

            Model vehicleModel = new Model(vehData.SpawnName);
            // Request waits up to 2000 ms for the model to load. If the name is unknown or loading
            // takes too long, the check below rejects the purchase before any money is taken.
            vehicleModel.Request(2000);

            // Money is only touched after this check, so a model that fails to load costs nothing.
            if (!vehicleModel.IsLoaded)
            {
                GTA.UI.Notification.PostTicker("~r~Error : Model not found.", true, true);
                return;
            }

            // Deducted before the spawn call.
            Game.Player.Money -= vehData.Price;

            // The car spawns at the parking point with a heading in degrees. The same spot and
            // heading are used for test cars.
            var spawnedVeh = World.CreateVehicle(vehicleModel, SpawnPos, SpawnHeading);
            // The loaded model is released once the vehicle exists, since the vehicle no longer
            // depends on the request.
            vehicleModel.MarkAsNoLongerNeeded();
            if (spawnedVeh != null)
            {
                // A persistent vehicle is not removed by the game's automatic cleanup. That is
                // what keeps a bought car, unlike a test car, in the world.
                spawnedVeh.IsPersistent = true;
                spawnedVeh.PlaceOnGround();
                // Seating moves the player straight into the driver's seat, wherever they were
                // standing in the office.
                Game.Player.Character.SetIntoVehicle(spawnedVeh, VehicleSeat.Driver);
                GTA.UI.Notification.PostTicker($"~g~Successful purchase !", true, true);
            }
        }

        /// <summary>
        /// Spawns a free car and starts the two-minute timer. No money is involved. The start only
        /// counts once the vehicle exists, and only then is _isTesting set.
        /// </summary>
        private void StartVehicleTest(VehicleInfo vehData)
        {
            Model vehicleModel = new Model(vehData.SpawnName);
            vehicleModel.Request(2000);

            // This check uses IsValid rather than the IsLoaded check BuyVehicle uses; on failure
            // it returns without a message.
            if (!vehicleModel.IsValid) return;

            Ped player = Game.Player?.Character;
            if (player == null) return;

            // Recorded before seating, so it holds where the player stood when Test was clicked,
            // not the parking spot.
            _posBeforeTest = player.Position;
            _testVehicle = World.CreateVehicle(vehicleModel, SpawnPos, SpawnHeading);
            // Released right after creation, as in BuyVehicle.
            vehicleModel.MarkAsNoLongerNeeded();

            if (_testVehicle != null)
            {
                _testVehicle.PlaceOnGround();
                player.SetIntoVehicle(_testVehicle, VehicleSeat.Driver);
                // The flag is set only after a vehicle was created and the player seated, so
                // HandleTestLogic never starts with a null test car.
                _isTesting = true;
                // Example: started at GameTime 500000, the test ends at 620000.
                _testEndTime = Game.GameTime + (2 * 60 * 1000);
                GTA.UI.Notification.PostTicker("~y~Start of the test. You have 2 minutes !", true, true);
            }
        }

        /// <summary>
        /// Called every tick while a test runs. It either ends the test or draws the countdown and
        /// the exit hint for this frame.
        /// </summary>
        private void HandleTestLogic(Ped player)
        {
            int remainingMs = _testEndTime - Game.GameTime;

            // The test ends when time runs out, or when the car is deleted or no longer exists for
            // any other reason.
            if (remainingMs <= 0 || _testVehicle == null || !_testVehicle.Exists())
            {
                EndVehicleTest(player);
                return;
            }

            // Integer division rounds down. With 75400 ms left this gives 75 s, shown as 01:15.
            int totalSeconds = remainingMs / 1000;
            int mm = totalSeconds / 60;
            int ss = totalSeconds % 60;

            // D2 pads to two digits, so 65 s left reads 01:05.
            DrawText($"TIME : {mm:D2}:{ss:D2}", 0.5f, 0.04f, 0.55f, Color.Orange, true);
            DrawText("Push F to finish the test", 0.5f, 0.93f, 0.35f, Color.White, true);
        }

        /// <summary>
        /// Shared end path for timeout, loss of the vehicle and the F key. It deletes the car,
        /// fades out, teleports the player back and fades in.
        /// </summary>
        private void EndVehicleTest(Ped player)
        {
            // Cleared first, so ticks after the waits below stop calling HandleTestLogic and the
            // office marker shows again.
            _isTesting = false;

            if (_testVehicle != null && _testVehicle.Exists())
            {
                // The car is deleted while the player may still be seated in it, before the screen
                // goes dark.
                _testVehicle.Delete();
                _testVehicle = null;
            }

            // A 400 ms fade followed by a 500 ms wait means the teleport happens once the screen
            // is fully black. Script.Wait suspends only this script while the game keeps running.
            Function.Call(Hash.DO_SCREEN_FADE_OUT, 400);
            Script.Wait(500);

            // If the test car was already lost, this is the only step that brings the player back.
            if (player != null) player.Position = _posBeforeTest;

            // A short pause after the teleport before the 400 ms fade in starts.
            Script.Wait(100);
            Function.Call(Hash.DO_SCREEN_FADE_IN, 400);
            GTA.UI.Notification.PostTicker("~b~End of the test.", true, true);
        }

        /// <summary>
        /// Runs when the script is unloaded or aborted. It removes only the test car; bought cars
        /// are persistent and stay. The player's position is not restored here.
        /// </summary>
        private void OnScriptAborted(object sender, EventArgs e)
        {
            if (_testVehicle != null && _testVehicle.Exists()) _testVehicle.Delete();
        }
        #endregion

        #region Helpers de rendu

        /// <summary>
        /// Draws a filled rectangle for the current frame only. x and y are its centre and w and h
        /// its size, all as fractions of the screen; IsMouseHovering uses the same convention.
        /// </summary>
        private void DrawRect(float x, float y, float w, float h, Color c)
        {
            Function.Call(Hash.DRAW_RECT, x, y, w, h, c.R, c.G, c.B, c.A, false);
        }

        /// <summary>
        /// Draws one string for the current frame. Font, scale, colour and alignment settings apply
        /// only to the next text draw, so every call sets them all again. y is the top of the text;
        /// with center set, x is the horizontal middle, otherwise the left edge.
        /// </summary>
        private void DrawText(string msg, float x, float y, float scale, Color c, bool center, bool alignRight = false)
        {
            // Font 4 is the standard style.
            Function.Call(Hash.SET_TEXT_FONT, 4);
            // The size comes from scale. Callers pass values from 0.22 for small labels up to 0.55
            // for the test countdown.
            Function.Call(Hash.SET_TEXT_SCALE, 0.0f, scale);
            Function.Call(Hash.SET_TEXT_COLOUR, c.R, c.G, c.B, c.A);
            if (center) Function.Call(Hash.SET_TEXT_CENTRE, true);
            if (alignRight) Function.Call(Hash.SET_TEXT_RIGHT_JUSTIFY, true);
            // The "STRING" format with a player-name substring component shows msg as literal
            // text, without looking it up as a text label.
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, msg);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0);
        }

        /// <summary>
        /// Reads the cursor on every call and tests it against a box given by centre and size, like
        /// DrawRect. Edges count as inside. Every hover check in a frame reads the cursor afresh,
        /// so the checks within one frame agree only as long as the cursor does not move during
        /// that frame.
        /// </summary>
        private bool IsMouseHovering(float x, float y, float w, float h)
        {
            // Position de la souris en coordonnées écran normalisées
            float mouseX = Function.Call<float>(Hash.GET_CONTROL_NORMAL, 0, 239);
            float mouseY = Function.Call<float>(Hash.GET_CONTROL_NORMAL, 0, 240);
            // Example: a row centred at (0.245, 0.25) with size 0.198 by 0.042 counts as hovered
            // for x from 0.146 to 0.344 and y from 0.229 to 0.271.
            return mouseX >= (x - w / 2f) && mouseX <= (x + w / 2f) && mouseY >= (y - h / 2f) && mouseY <= (y + h / 2f);
        }
        #endregion
    }
}
