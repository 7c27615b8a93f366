/*
 * Reads a level definition from an XML spreadsheet file and turns it into spawn stages, which are
 * added to a RangeSpawn. Each row holds one setting: its first cell names the setting or a
 * spawnable element, and each further column belongs to one stage. The first row decides how many
 * stages exist. Later rows fill in stage properties or add element weights.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.IO;
using Alretra.Pidgypoop.Entitys;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alretra.Pidgypoop
{
    public class LevelLoader
    {
        public static void LoadLevel(string path, RangeSpawn<StaticEntity> spawn)
            {
            List<SpawnStage<string>> stages = new List<SpawnStage<string>>();

            Stream fs = File.OpenRead(path);
            XmlReader file = XmlReader.Create(fs);
            
            // Numbers are parsed with en-US rules, so a '.' decimal point is read the same way
            // whatever the machine culture.
            CultureInfo enus = new CultureInfo("en-US");

            string data = "";
            int row = 0;
            int cell = 0;
            int index = 0;
            while (file.Read())
            {
                if (file.NodeType == XmlNodeType.Element)
                {
                    switch (file.Name.ToLower())
                    {
                        case "row":
                            // row and cell are 1-based counters, and cell resets with each new
                            // row.
                            row++;
                            cell = 0;
                            break;
                        case "cell":
                            // In the first row, each cell after the first creates one stage, so a
                            // row with five cells yields four stages. Later rows index those
                            // stages by cell minus two.
                            if (cell > 0 && row == 1)
                            {
                                stages.Add(new SpawnStage<string>());
                            }
                            // ss:Index gives a cell's column number when earlier cells are
                            // skipped. It is used only for element weights below; a cell without
                            // it leaves index at 0.
                            if (file.GetAttribute("ss:Index") != "")
                                index = Convert.ToInt32(file.GetAttribute("ss:Index"));
                            else
                                index = 0;
                            cell++;
                            break;
                        case "data":
                            // The first cell holds the row label, which decides how the row's
                            // remaining cells are read.
                            if (cell == 1)
                            {
                                data = XmlReaderAddon.ReadString(file);
                            }
                            else
                            {
                                switch (data)
                                {
                                    case "Checksum":
                                        break;
                                    case "stagename":
                                        stages[cell - 2].Name = XmlReaderAddon.ReadString(file);
                                        break;
                                    case "MinSpawnDist":
                                        stages[cell - 2].MinSpawnDist = float.Parse(XmlReaderAddon.ReadString(file), enus);
                                        break;
                                    case "MaxSpawnDist":
                                        stages[cell - 2].MaxSpawnDist = float.Parse(XmlReaderAddon.ReadString(file), enus);
                                        break;
                                    case "TotalSize":
                                        stages[cell - 2].TotalSize = float.Parse(XmlReaderAddon.ReadString(file), enus);
                                        break;
                                    case "LastSpawn":
                                        stages[cell - 2].LastSpawn = XmlReaderAddon.ReadString(file);
                                        break;
                                    case "Background":
                                        stages[cell - 2].Background = XmlReaderAddon.ReadString(file);
                                        break;
                                    default:
                                        // Any other label is taken as an element name, and each
                                        // cell as its spawn weight; zero or negative weights are
                                        // left out. For example, a row "pigeon, 0.5, 0, 2" adds
                                        // pigeon with 0.5 to stage 0 and with 2 to stage 2.
                                        float prop = float.Parse(XmlReaderAddon.ReadString(file), enus);
                                        if (prop > 0f)
                                        {
                                            if (index == 0)
                                            {
                                                stages[cell - 2].AddElement(data, prop);
                                            }
                                            else
                                            {
                                                stages[index - 2].AddElement(data, prop);
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                }
            }
            file.Close();
            fs.Close();

            // Stages are handed to the spawner only after the whole file is read, in column order.
            foreach (SpawnStage<string> s in stages)
            {
                spawn.AddStage(s);
            }
        }
        public string Path { get; set; }
        public RangeSpawn<StaticEntity> spawn { get; set; }

        /// <summary>
        /// Runs LoadLevel with the Path and spawn properties, which must be set first.
        /// </summary>
        public void DoIt()
        {
            LevelLoader.LoadLevel(this.Path, this.spawn);
        }
    }
}
