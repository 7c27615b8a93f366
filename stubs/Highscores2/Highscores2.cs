// Stand-in for the Highscores2 client library (the game's highscore table, shared over Xbox LIVE), written
// from its callers. Storage keeps, ranks, queries and saves the highscores for real, in the storage device
// stand-in ("Highscores2" container, so they survive a restart); Network is a plain stand-in: no LIVE here,
// so there is never a session to share highscores in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using XnaStorage = Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    public class Highscore
    {
        public string Gamertag { get; private set; }
        public string Gametype { get; set; }
        public int Score { get; private set; }
        public int Statistic { get; set; }
        public string Note { get; set; }

        public Highscore(PlayerIndex ix, int score)
        {
            SignedInGamer gamer = SignedInGamer.Find(ix);
            Gamertag = gamer != null ? gamer.Gamertag : "Player " + ix;
            Gametype = "";
            Note = "";
            Score = score;
        }

        internal Highscore(string gamertag, string gametype, int score, int statistic, string note)
        {
            Gamertag = gamertag;
            Gametype = gametype;
            Score = score;
            Statistic = statistic;
            Note = note;
        }
    }

    public class HighscoreEventArgs : EventArgs
    {
        public Highscore Score { get; private set; }
        /// <summary>0-based place of the score among those of the same gamertag and game type</summary>
        public int RankInGamertagAndGametype { get; private set; }

        public HighscoreEventArgs(Highscore score, int rank)
        {
            Score = score;
            RankInGamertagAndGametype = rank;
        }
    }

    public delegate void HighscoreEventHandler(object sender, HighscoreEventArgs e);

    public class Storage
    {
        const string FileName = "highscores.txt";
        private static Storage _Instance;
        private readonly bool _Autosave;
        private readonly List<Highscore> _Scores = new List<Highscore>();
        private XnaStorage.StorageContainer _Container;

        public event EventHandler HighscoresChanged;
        public event HighscoreEventHandler NewHighscoreFound;

        public static Storage Instance
        {
            get { return _Instance; }
        }

        private Storage(bool autosave)
        {
            _Autosave = autosave;
        }

        public static Storage Attach(Game game, bool autosave)
        {
            _Instance = new Storage(autosave);
            return _Instance;
        }

        /// <summary>Reloads the highscores; true when no storage is selected yet</summary>
        public bool StartLoading()
        {
            if (_Container == null)
                return true;
            Load();
            return false;
        }

        /// <summary>Selects the storage device and loads the highscores kept there</summary>
        public void ReselectStorage()
        {
            XnaStorage.StorageDevice.BeginShowSelector(r =>
            {
                XnaStorage.StorageDevice device = XnaStorage.StorageDevice.EndShowSelector(r);
                device.BeginOpenContainer("Highscores2", r2 =>
                {
                    _Container = device.EndOpenContainer(r2);
                    Load();
                }, null);
            }, null);
        }

        private void Load()
        {
            _Scores.Clear();
            if (_Container.FileExists(FileName))
            {
                using (var reader = new StreamReader(_Container.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] f = line.Split('\t');
                        if (f.Length == 5)
                            _Scores.Add(new Highscore(f[0], f[1], int.Parse(f[2]), int.Parse(f[3]), f[4]));
                    }
                }
            }
            Sort();
            if (HighscoresChanged != null) HighscoresChanged(this, EventArgs.Empty);
        }

        private void Save()
        {
            if (_Container == null) return;
            using (var writer = new StreamWriter(_Container.CreateFile(FileName)))
            {
                foreach (Highscore h in _Scores)
                    writer.WriteLine(string.Join("\t", h.Gamertag, h.Gametype, h.Score, h.Statistic, h.Note));
            }
        }

        private void Sort()
        {
            var sorted = _Scores.OrderByDescending(h => h.Score).ToList();
            _Scores.Clear();
            _Scores.AddRange(sorted);
        }

        public bool AddHighscore(Highscore data, bool fromNet)
        {
            _Scores.Add(data);
            Sort();
            if (_Autosave) Save();
            int rank = _Scores.Where(h => h.Gamertag == data.Gamertag && h.Gametype == data.Gametype).ToList().IndexOf(data);
            if (NewHighscoreFound != null) NewHighscoreFound(this, new HighscoreEventArgs(data, rank));
            if (HighscoresChanged != null) HighscoresChanged(this, EventArgs.Empty);
            return true;
        }

        /// <summary>The best highscores (at most nMax) of a gamertag and game type, and at least a statistic and a score; null matches any</summary>
        public Highscore[] QueryHighscores(string gamertag, string gametype, int? statistic, int? score, int nMax)
        {
            return _Scores.Where(h => (gamertag == null || h.Gamertag == gamertag) && (gametype == null || h.Gametype == gametype)
                && (statistic == null || h.Statistic >= statistic) && (score == null || h.Score >= score)).Take(nMax).ToArray();
        }
    }

    public class Network
    {
        private static Network _Instance;

        public static Network Instance
        {
            get { return _Instance; }
        }

        public static Network Attach(Game game)
        {
            _Instance = new Network();
            return _Instance;
        }

        /// <summary>No LIVE session can be had here</summary>
        public object CurrentSession()
        {
            return null;
        }

        public void ShareSomeHighscores()
        {
            Console.WriteLine("Highscores2: no LIVE session, highscores are not shared");
        }
    }
}
