/*
 * Reads spawn definitions from an XML file with a forward-only XmlReader. For each child element
 * of a spawn, the loop keeps the last element name and text in lastEntry and lastValue. A switch
 * copies that text into the matching local, and a closing spawn tag turns the locals into a Spawn.
 * GetElement returns the first spawn whose name matches a search string. GetElements collects
 * every named spawn into a dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.IO;
using Microsoft.Xna.Framework;

namespace Alretra.Pidgypoop
{
    public class SpawnLoader
    {
        /// <summary>
        /// Plain data for one spawn. A default instance has a null ObjectName, zero numbers and
        /// false flags.
        /// </summary>
        public struct Spawn
        {
            public string ObjectName;
            public float MaxHP;
            public float BonusScore;
            public float ScorePerHp;
            public bool Landmark;
            public bool Human;
            public float ShootTime;

            public Spawn(string ObjectName, float MaxHP, float BonusScore, 
                float ScorePerHp, bool Landmark, bool Human, float ShootTime)
            {
                this.ObjectName = ObjectName;
                this.MaxHP = MaxHP;
                this.BonusScore = BonusScore;
                this.ScorePerHp = ScorePerHp;
                this.Landmark = Landmark;
                this.Human = Human;
                this.ShootTime = ShootTime;
            }
        }
        public static Spawn GetElement(string path, string search)
        {
            Spawn result = new Spawn();
            Stream xmlStream = File.OpenRead(path);
            XmlReader reader = XmlReader.Create(xmlStream);

            // The en-US culture fixes '.' as the decimal separator, so "1.5" parses the same
            // whatever the machine's culture is.
            CultureInfo MyCultureInfo = new CultureInfo("en-US");
            string ObjectName = "";
            float MaxHP = 0;
            float BonusScore = 0;
            float ScorePerHp = 0;
            bool Landmark = false;
            bool Human = false;
            float ShootTime = 0;
            string lastEntry = "";
            string lastValue = "";

            while (reader.Read())
            {
                // only read properties not in element
                if (reader.NodeType == XmlNodeType.Element)
                    if (reader.Name == "ObjectName")
                    {
                        lastEntry = reader.Name;
                        lastValue = reader.ReadElementContentAsString(); 
                    }
                    else if (reader.Name != "spawn"
                        && reader.Name != "elemente")
                    {
                        lastEntry = reader.Name;
                        lastValue = reader.ReadString();
                    }

                // A closing spawn tag ends the record; the first one whose ObjectName equals
                // search is returned immediately.
                if (reader.NodeType == XmlNodeType.EndElement)                
                    if(reader.Name == "spawn")
                        if (ObjectName == search)
                        {
                            result = new Spawn(ObjectName, MaxHP, BonusScore,
                                ScorePerHp, Landmark, Human, ShootTime);

                            return result;
                        }

                // Values are stored only after this spawn's ObjectName has matched, so ObjectName
                // must precede the other fields for them to be kept. When searching "crow", the
                // text "crow" matches lastValue and sets ObjectName, and the later fields of that
                // spawn are then stored.
                if (ObjectName == search || lastValue == search)
                {
                    
                    switch (lastEntry)
                    {
                        case "ObjectName":
                            ObjectName = lastValue;
                            break;
                        case "MaxHP":
                            // Numbers here go through Convert.ToInt32, so a value such as "2.5"
                            // throws FormatException, while GetElements accepts it through
                            // float.Parse.
                            MaxHP = Convert.ToInt32(lastValue,
                                        MyCultureInfo);
                            break;
                        case "BonusScore":
                            BonusScore = Convert.ToInt32(lastValue,
                                        MyCultureInfo);
                            break;
                        case "ScorePerHp":
                            ScorePerHp = Convert.ToInt32(lastValue,
                                        MyCultureInfo);
                            break;
                        case "Landmark":
                            // The value must be an integer; any nonzero number is true.
                            Landmark = Convert.ToBoolean(Convert.ToInt32(lastValue));
                            break;
                        case "Human":
                            Human = Convert.ToBoolean(Convert.ToInt32(lastValue));
                            break;
                        case "ShootTime":
                            ShootTime = float.Parse(lastValue,
                                        MyCultureInfo);
                            break;
                    }

                    lastEntry = "";
                    lastValue = "";
                }
            }

           

            // Reached when no spawn matched, giving the default Spawn with a null name.
            return result;
        }

        /// <summary>
        /// Case-insensitive; accepts 0, 1, true and false, and anything else is false. A null Text
        /// throws on ToLower.
        /// </summary>
        public static bool ParseBool(string Text)
        {
            switch (Text.ToLower())
            {
                case "0": return false;
                case "1": return true;
                case "true": return true;
                case "false": return false;
            }
            return false;
        }

        public static Dictionary<string, Spawn> GetElements(string path)
        {
            Spawn result = new Spawn();
            Dictionary<string, Spawn> results = new Dictionary<string, Spawn>();

            Stream xmlStream = File.OpenRead(path);
            XmlReader reader = XmlReader.Create(xmlStream);

            CultureInfo MyCultureInfo = new CultureInfo("en-US");
            string ObjectName = "";
            float MaxHP = 0;
            float BonusScore = 0;
            float ScorePerHp = 0;
            bool Landmark = false;
            bool Human = false;
            float ShootTime = 0;
            string lastEntry = "";
            string lastValue = "";

            while (reader.Read())
            {
                // only read properties not in element
                if (reader.NodeType == XmlNodeType.Element)
                    if (reader.Name == "ObjectName")
                    {
                        lastEntry = reader.Name;
                        lastValue = reader.ReadElementContentAsString();
                    }
                    else if (reader.Name != "spawn"
                        && reader.Name != "elemente")
                    {
                        lastEntry = reader.Name;
                        lastValue = reader.ReadString();
                    }

                // A closing spawn with a non-empty name is added and the locals are reset, so its
                // values do not carry into the next spawn. A spawn without an ObjectName is not
                // added, and its values carry over. A repeated ObjectName makes Dictionary.Add
                // throw ArgumentException.
                if (reader.NodeType == XmlNodeType.EndElement)
                    if (reader.Name == "spawn")
                        if (ObjectName != "")
                        {
                            result = new Spawn(ObjectName, MaxHP, BonusScore,
                                ScorePerHp, Landmark, Human, ShootTime);
                            results.Add(ObjectName, result);
                            ObjectName = "";
                            MaxHP= 0;
                            BonusScore = 0;
                            ScorePerHp = 0;
                            Landmark = false;
                            Human= false;
                            ShootTime = 0;
                        }

                // Unlike GetElement, this stores every field as it is read, whatever the spawn's
                // name.
                if (lastEntry != "")
                {
                    switch (lastEntry)
                    {
                        case "ObjectName":
                            ObjectName = lastValue;
                            break;
                        case "MaxHP":
                            MaxHP = float.Parse(lastValue,
                                        MyCultureInfo);
                            break;
                        case "BonusScore":
                            BonusScore = float.Parse(lastValue,
                                        MyCultureInfo);
                            break;
                        case "ScorePerHp":
                            ScorePerHp = float.Parse(lastValue,
                                        MyCultureInfo);
                            break;
                        case "Landmark":
                            Landmark = ParseBool(lastValue);
                            break;
                        case "Human":
                            Human = ParseBool(lastValue);
                            break;
                        case "ShootTime":
                            ShootTime = float.Parse(lastValue,
                                        MyCultureInfo);
                            break;
                    }

                    // Cleared so a pair is applied once and later iterations on closing tags or
                    // whitespace leave the locals alone.
                    lastEntry = "";
                    lastValue = "";
                }
            }
            return results;
        }
    }


    public static class XmlReaderAddon
    {
        /// <summary>
        /// Returns the text directly inside the current element, or the text at the current
        /// position. It is empty when the reader is not interactive, the element is empty, or it
        /// closes at once. Reading stops at the first non-text node: for
        /// &lt;MaxHP&gt;10&lt;/MaxHP&gt; it returns "10" and leaves the reader on &lt;/MaxHP&gt;.
        /// </summary>
        public static string ReadString(this XmlReader xr)
        {
            if (xr.ReadState != ReadState.Interactive)
            {
                return string.Empty;
            }

            // If the reader sits on an attribute, this moves it back to the owning element before
            // the checks below.
            xr.MoveToElement();

            if (xr.NodeType == XmlNodeType.Element)
            {
                if (xr.IsEmptyElement)
                {
                    return string.Empty;
                }
                else
                {
                    // A failed read just after a start tag means the input ended inside the
                    // element.
                    if (!xr.Read())
                    {
                        throw new InvalidOperationException("Xml_InvalidOperation");
                    }
                    if (xr.NodeType == XmlNodeType.EndElement)
                    { 
                        return string.Empty;
                    }
                }
            }

            string result = string.Empty;

            while (IsTextualNode(xr, xr.NodeType))
            {
                result += xr.Value;
                // At the end of input, the text gathered so far is returned.
                if (!xr.Read())
                {
                    return result;
                }
            }

            return result;

        }


        /// <summary>
        /// Shifts 1 by the node type's enum value and tests it against a fixed mask that has one
        /// bit set per accepted type.
        /// </summary>
        internal static bool IsTextualNode(this XmlReader xr, XmlNodeType nodeType)
        {
            // Text, CDATA, Whitespace and SignificantWhitespace
            return (24600 & (1 << (int)nodeType)) != 0;
        }
    }
}
