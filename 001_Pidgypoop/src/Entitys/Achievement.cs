/*
 * Tracks a running progress counter for each AchievementEnum value, each with an ascending list of
 * thresholds, and reports when a counter reaches its next threshold. Gameplay code calls Add,
 * which raises the static AchievmentUnlocet event and sets RequreSave. Save writes the values one
 * per line, and Load reads them back in the same order. The query and text methods read the same
 * per-item state to build menu strings. Storage must be assigned before Reset or Valid is used,
 * because both read Storage.TryLoad.
 */
using System;
using System.Linq;
using Alretra.Rabbit;
using DDW.Display;
using DDW.V2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alretra.Rabbit.Gameplay;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Alretra.Pidgypoop.Entitys
{
    public class Achievement : IStorageItem
    {
        /// <summary>
        /// Progress for one achievement. Value is the running total and Steps the ascending
        /// thresholds. DoneStep is the index of the first threshold not yet reached, which is also
        /// the number of thresholds reached.
        /// </summary>
        class Item
        {
            public double Value;
            public double[] Steps;
            public int DoneStep = 0;

            /// <summary>
            /// True only when Value is strictly greater than the last threshold. With Steps {5, 25,
            /// 100, 500}, a Value of 500 is not done but 501 is.
            /// </summary>
            public bool IsDone
            {
                get
                {
                    return Steps[Steps.Length - 1] < Value;
                }
            }

            /// <summary>
            /// Rebuilds DoneStep from Value after a load. With Steps {5, 25, 100, 500} and Value
            /// 30, the loop stops at i = 2 because 30 &lt; 100, so DoneStep is 2. A Value of 600
            /// passes every threshold and falls through to Steps.Length, which is 4.
            /// </summary>
            public void CalculateDoneStep()
            {
                DoneStep = 0;
                for (int i = 0; i < Steps.Length; i++)
                {
                    DoneStep = i;
                    if (Value < Steps[i])
                        return;
                }
                DoneStep = Steps.Length;
            }

        }

        public string FileName
        {
            get
            {
                return "achievement";
            }
        }

        private bool _RequreSave = false;
        public bool RequreSave
        {
            get { return _RequreSave; }
            set { _RequreSave = value; }
        }

        public PlayerStorage Storage
        {
            get;
            set;
        }

        /// <summary>
        /// The event is static, so every instance shares it. Handlers receive the achievement id
        /// and its new DoneStep.
        /// </summary>
        static public event AchievmentUnlocetDelegate AchievmentUnlocet;

        /// <summary>
        /// There is one entry per enum value, indexed by the id cast to int. Every lookup below
        /// indexes this array directly.
        /// </summary>
        private Item[] _Items = new Item[(int)AchievementEnum.Count];

        public Achievement()
        {
            ClearItems();
        }

        private void ClearItems()
        {
            for (int i = 0; i < _Items.Length; i++) InitItem((AchievementEnum)i);
        }

        /// <summary>
        /// Reads one number per line into the items in enum order and stops after _Items.Length
        /// lines. Items with no line in the file keep their current values, and a null reader
        /// resets everything instead. A read or parse error shows a message box instead of
        /// throwing, and _Valid becomes true in every case.
        /// </summary>
        public void Load(StreamReader sr)
        {
            try
            {
                if (sr != null)
                {
                    int j = 0;
                    while (!sr.EndOfStream)
                    {
                        if (j == _Items.Length)
                            break;
                        string l = sr.ReadLine();
                        double value = Double.Parse(l);
                        _Items[j].Value = value;
                        _Items[j].CalculateDoneStep();

                        j++;
                    }
                    sr.Close();
                }
                else
                {
                    ClearItems();
                }
            }
            catch (Exception e)
            {
                Guide.BeginShowMessageBox("Load Failed",
                        "Loading Achievements failed with error " + e.Message,
                        new string[] { "OK" }, 0,
                        MessageBoxIcon.Error, null, null);
            }
            _Valid = true;
        }

        public void Save(StreamWriter sw)
        {
            // In trial mode nothing is written and RequreSave stays set.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                return;

            try
            {
                if (sw != null)
                {
                    // Values are written in enum index order, the order Load reads them back.
                    for (int i = 0; i < _Items.Length; i++)
                    {
                        sw.WriteLine(_Items[i].Value.ToString());
                    }
                    sw.Flush();
                    sw.Close();
                    // This is reached only when the writer was non-null and no exception occurred.
                    _RequreSave = false;
                }
            }
            catch (Exception e)
            {
                Guide.BeginShowMessageBox("Save Failed",
                        "Saving failed with error " + e.Message,
                        new string[] { "OK" }, 0,
                        MessageBoxIcon.Error, null, null);
            }
            
        }

        /// <summary>
        /// Clears all progress. The data counts as valid straight away only when Storage.TryLoad is
        /// false; otherwise it stays invalid until Load runs.
        /// </summary>
        public void Reset()
        {
            ClearItems();
            _Valid = ! Storage.TryLoad;
        }

        /// <summary>
        /// Builds a fresh Item with its thresholds. Score and Distance use large totals, and every
        /// other id uses {5, 25, 100, 500}. Every id declared after Cars, the stage achievements,
        /// is then given a single threshold of 1, so one increment unlocks it. This depends on
        /// stage ids following Cars in the enum.
        /// </summary>
        private void InitItem(AchievementEnum id)
        {
            Item item = new Item();
            switch (id)
            {
                case AchievementEnum.Score:
                case AchievementEnum.Distance:
                    item.Steps = new double[] { 10000, 200000, 1000000, 10000000 };
                    break;
                default:
                    item.Steps = new double[] { 5, 25, 100, 500 };
                    break;
            }

            if (id > AchievementEnum.Cars)
                item.Steps = new double[] { 1 };

            _Items[(int)id] = item;
        }

        /// <summary>
        /// Adds value to the total, then advances DoneStep by one if the new total reaches the
        /// current threshold. At most one step advances per call. With Steps {5, 25, 100, 500},
        /// DoneStep 0 and Value 0, adding 30 moves DoneStep to 1 only, and the next Add call, even
        /// of 0, moves it to 2.
        /// </summary>
        public void Add(AchievementEnum id, double value)
        {
            Item item = _Items[(int)id];
            item.Value += value;
            if (item.IsDone) return;
            if (item.Value >= item.Steps[item.DoneStep])
            {
                item.DoneStep++;
                OnAchievment(id, item.DoneStep);
            }
        }

        /// <summary>
        /// Notifies any subscribers and marks progress as needing a save.
        /// </summary>
        private void OnAchievment(AchievementEnum id, int Step)
        {
            if (AchievmentUnlocet != null)
            {
                AchievmentUnlocet(id, Step);
            }
            RequreSave = true;
        }

        public double QueryValue(AchievementEnum id)
        {
            return _Items[(int)id].Value;
        }

        public int QueryStep(AchievementEnum id)
        {
            Item item = _Items[(int)id];
            return item.DoneStep;
        }

        /// <summary>
        /// Returns the next threshold to reach, or 0 once the item is done or every threshold is
        /// reached. For example, Value 30 with Steps {5, 25, 100, 500} gives 100.
        /// </summary>
        public double NextSetpValue(AchievementEnum id)
        {
            Item item = _Items[(int)id];
            if (item.IsDone || item.DoneStep >= item.Steps.Length) return 0.0;
            return item.Steps[item.DoneStep];
        }

        public bool IsDone(AchievementEnum id)
        {
            Item item = _Items[(int)id];
            return item.IsDone;
        }

        /// <summary>
        /// Builds the detailed menu text. A stage achievement shows only its name once unlocked,
        /// and "Locked !" before that. Distance is scaled by 0.00006 into kilometres, so a total of
        /// 200000 reads as 12.0 km. Other ids print the value and the next threshold with group
        /// separators, such as 12,345 / 200,000 in a culture that groups with commas.
        /// </summary>
        public string GetText(AchievementEnum id)
        {
            string name = GetName(id);
            if (id > AchievementEnum.Cars)
            {
                int step = QueryStep(id);
                if(step >0)
                    return name;

                return "Locked !";
            }
            if (id == AchievementEnum.Distance)
            {
                double dValue = QueryValue(id);
                double dMaxValue = NextSetpValue(id);
                string sValue, sMaxValue;
                double d = dValue * 0.00006f;
                sValue = d.ToString("0.0 km");
                d = dMaxValue * 0.00006f;
                sMaxValue = d.ToString("0.0 km");
                return string.Format("{0} \n{1} / {2}", name, sValue, sMaxValue);
            }
            return string.Format("{0} \n{1} / {2}", name, QueryValue(id).ToString(",0"), NextSetpValue(id).ToString(",0"));
        }

        /// <summary>
        /// Short form. Stage achievements behave as in GetText, and every other id shows its name
        /// followed by the number of thresholds reached, such as "Top Dropper 2".
        /// </summary>
        public string GetSmallText(AchievementEnum id)
        {
            string name = GetName(id);
            int step = QueryStep(id);

            if (id > AchievementEnum.Cars)
            {
                if (step > 0)
                    return name;
                return "Locked !";
            }

            return string.Format("{0} {1}", name, step);
        }

        /// <summary>
        /// Returns the display title for each id. Any id not listed, including Count, gets an empty
        /// string.
        /// </summary>
        public string GetName(AchievementEnum id)
        {
            switch (id)
            {
                case AchievementEnum.Kills:
                    return "Mass Defecation";
                case AchievementEnum.Death:
                    return "Black Pigeon Down";
                case AchievementEnum.Score:
                    return "Top Dropper";
                case AchievementEnum.Distance:
                    return "Aviator";
                case AchievementEnum.Punks:
                    return "This stinks!";
                case AchievementEnum.Womans:
                    return "Cradle Crapper";
                case AchievementEnum.Buisnes:
                    return "Suit up!";
                case AchievementEnum.Officer:
                    return "Problem, Officer?";
                case AchievementEnum.Solder:
                    return "Pooper Trooper";
                case AchievementEnum.Tank:
                    return "Tank Buster";
                case AchievementEnum.Kite:
                    return "White Kite";
                case AchievementEnum.Cars:
                    return "Poopmobile";
                //Stage Achievement
                case AchievementEnum.Eiffelturm:
                    return "Merde!";
                case AchievementEnum.Pisa:
                    return "It s a-me...";
                case AchievementEnum.Liberty:
                    return "Freedom of Poop";
                case AchievementEnum.Basilius:
                    return "Na sdorowje!";
                case AchievementEnum.BigBen:
                    return "Hail to the Queen!";
                case AchievementEnum.Sagrada:
                    return "Ole!";
                case AchievementEnum.Neuschwannstein:
                    return "The White Castle";
                case AchievementEnum.Schrein:
                    return "Conpoopius says...";
                case AchievementEnum.Mahal:
                    return "White Bomb, ay?!";
                case AchievementEnum.Capitol:
                    return "The Crapitol";
                case AchievementEnum.Sphinx:
                    return "Poo like an Egyptian";
                case AchievementEnum.Opera:
                    return "Poop Opera";
                case AchievementEnum.Mothersihp:
                    return "Extraturdestial!";
                case AchievementEnum.Easterisland:
                    return "Hide your feces!";
                case AchievementEnum.Monument:
                    return "The Crapitol";
                case AchievementEnum.Raincoat:
                    return "Get an umbrella!";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Case-insensitive lookup by enum name. A null, empty or unknown name makes Enum.Parse
        /// throw, and the catch falls back to Kills.
        /// </summary>
        static public AchievementEnum Lookup(string Name)
        {
            try
            {
                return (AchievementEnum)System.Enum.Parse(typeof(AchievementEnum), Name, true);
            }
            catch (Exception)
            {
                return AchievementEnum.Kills;
            }
        }

        /// <summary>
        /// Set by Load, and by Reset when no load is expected.
        /// </summary>
        private bool _Valid = false;

        public bool Valid
        {
            // Also true whenever Storage.TryLoad is false, whatever _Valid holds.
            get { return _Valid || !Storage.TryLoad; }
        }

    }
}
