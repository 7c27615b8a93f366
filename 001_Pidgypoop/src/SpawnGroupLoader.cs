/*
 * Reads a spawn table from a spreadsheet-style XML file of Row and Data elements and flattens it
 * into entries of object, group and distance. In the first row, every cell after the first is a
 * group name. Each later row starts with an object name, followed by one distance per group
 * column. GetGroup reparses the whole file on each call and keeps only the entries for one group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Alretra.Pidgypoop.Entitys;

namespace Alretra.Pidgypoop
{
    public class SpawnGroupLoader
    {
        /// <summary>
        /// One table cell. ObjectName comes from the row's first cell, Group from the column header
        /// and Distance from the cell value.
        /// </summary>
        public class Member
        {
            public string ObjectName;
            public float Distance;
            public string Group;
        }

        public static List<Member> GetAll(string path)
        {
            List<Member> members = new List<Member>();
            List<string> groups = new List<string>();
            var stream = File.OpenRead(path);
            XmlReader xml = XmlReader.Create(stream);

            // first marks the header row, isgroup marks the first cell of a row, and groupid is
            // the current column in the groups list.
            bool first = true;
            bool isgroup = true;
            string objname = "";
            int groupid = 0;
            while (xml.Read())
            {
                if (xml.NodeType == System.Xml.XmlNodeType.Element && xml.Name == "Data")
                {
                    // In the header row the first cell is skipped and each later cell is added as
                    // a group name.
                    if (first && !isgroup)
                    {
                        groups.Add(xml.ReadElementContentAsString());
                    }
                    else if (!first)
                    {
                        if (isgroup)
                        {
                            objname = xml.ReadElementContentAsString();
                        }
                        else
                        {
                            // For a data row under headers A and B, a row "tree, 100, 250" yields
                            // (tree, A, 100) and then (tree, B, 250).
                            Member m = new Member();
                            m.Group = groups[groupid];
                            m.ObjectName = objname;
                            // ReadElementContentAsFloat parses XML number syntax, so it does not
                            // depend on the current culture.
                            m.Distance = xml.ReadElementContentAsFloat();
                            members.Add(m);
                        }
                    }
                    if (!isgroup)
                    {
                        groupid++;
                    }
                    isgroup = false;

                    if (!first && groupid > groups.Count)
                    {
                        groupid = 0;
                        first = false;
                        isgroup = true;
                    }
                }
                else if (xml.NodeType == XmlNodeType.EndElement && xml.Name == "Row")
                {
                    // The end of each row resets to the first column and leaves header mode.
                    groupid = 0;
                    first = false;
                    isgroup = true;
                }
            }
            return members;
        }

        public static List<Member> GetGroup(string path, string group)
        {
            List<Member> ret = new List<Member>();
            var members = GetAll(path);
            foreach (var item in members)
            {
                if (item.Group == group)
                    ret.Add(item);
            }
            return ret;
        }
    }
}
