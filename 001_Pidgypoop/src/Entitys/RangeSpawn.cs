/*
 * Decides which object spawns next and how far travel must go before it appears, driven by
 * distance fed in through AddDistance. The current stage picks names by weight and sets the random
 * gap; once its size is passed, its LastSpawn is used and the next stage begins. A picked name
 * matching a group expands into a queue of elements at fixed offsets. Names resolve to instance
 * definitions that create the objects, and PullSpawn returns default(T) until the gap is covered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DDW.V2D;

namespace Alretra.Pidgypoop.Entitys
{
	public class RangeSpawn<T>
	{
		private Random r = new Random();
		private List<SpawnStage<string>> _Stages = new List<SpawnStage<string>>();
		private V2DInstanceDef _nextSpawn;
		private float _nextSpawnDis;
		private float _totalDistance;
		private float _distFromLastSpawn;
		private float _stageDistance;
		/// <summary>
		/// Distance measured from the current group's origin; a group sets it negative so the
		/// origin lies one gap ahead of the last spawn.
		/// </summary>
		private float _spawnGroupDistance;
		/// <summary>
		/// Set when a stage advances so that the spawn after the stage's last spawn waits 1000.
		/// </summary>
		private bool _firstSpawn;
		private Queue<SpawnElement<string>> _SpawnQueue = new Queue<SpawnElement<string>>();
		private Dictionary<string, SpawnGroup<string>> _Groups = new Dictionary<string, SpawnGroup<string>>();
		private string _lastSpawnName;
		private SpawnStage<string> _Stage;

		public Dictionary<string, V2DInstanceDef> _Defenitions = new Dictionary<string, V2DInstanceDef>();

		public float StageDistance { get { return _stageDistance; } }
		public float DistanceToSageEnd { get { return Stage.TotalSize - _stageDistance; } }

		/// <summary>
		/// Only indexes past the end are clamped, to the last stage; the assignment goes through
		/// Stage and so resets the stage counters.
		/// </summary>
		public int StageId
		{
			get
			{
				return _Stages.IndexOf(Stage);
			}
			set
			{
				if (_Stages.Count - 1 < value)
					Stage = _Stages[_Stages.Count - 1];
				else
					Stage = _Stages[value];
			}
		}

		public SpawnStage<string> Stage
		{
			get { return _Stage; }
			// Zeroing the counters makes the new stage measure from here; with a zero gap the next
			// spawn is ready after any positive distance.
			set
			{
				_Stage = value;
				_distFromLastSpawn = 0;
				_stageDistance = 0;
				_nextSpawnDis = 0;
			}
		}

		public void AddStage(SpawnStage<string> stage)
		{
			_Stages.Add(stage);

			if (Stage == null)
				Stage = stage;
		}

		/// <summary>
		/// Zero distances are dropped. Names picked by a stage are looked up here, so a stage
		/// element named like a group triggers the whole group.
		/// </summary>
		public void AddGroup(string GroupName, string SpawnName, float Distance)
		{
			if (Distance == 0)
				return;

			if (!_Groups.ContainsKey(GroupName))
				_Groups.Add(GroupName, new SpawnGroup<string>());

			_Groups[GroupName].Elements.Add(new SpawnElement<string>(SpawnName, 0, Distance));
		}

		public void AddDef(string Name, V2DInstanceDef def)
		{
			if (!_Defenitions.ContainsKey(Name))
				_Defenitions.Add(Name, def);
		}

		/// <summary>
		/// All four counters advance together but are reset at different points: the spawn count on
		/// each pull, the stage count on a stage change.
		/// </summary>
		public void AddDistance(float dist)
		{
			_totalDistance += dist;
			_distFromLastSpawn += dist;
			_stageDistance += dist;
			_spawnGroupDistance += dist;
		}

		public bool IsSpawnReady()
		{
			if (_nextSpawn == null)
				CalcNextSpawn();

			return _distFromLastSpawn > _nextSpawnDis;
		}

		/// <summary>
		/// Readiness needs _distFromLastSpawn strictly above the gap; on success the counter
		/// restarts at zero and the following spawn is planned at once.
		/// </summary>
		public T PullSpawn()
		{
			if (_nextSpawn == null)
				CalcNextSpawn();

			if (!IsSpawnReady())
				return default(T);

			_distFromLastSpawn = 0;

			var ret = _nextSpawn.Create<T>();
			CalcNextSpawn();
			return ret;
		}

		/// <summary>
		/// An unknown name falls back to the first definition in dictionary enumeration order; with
		/// no definitions the result is default(T).
		/// </summary>
		public T CreateObject(string spawnName)
		{
			V2DInstanceDef def = null;

			if (_Defenitions.ContainsKey(spawnName))
				def = _Defenitions[spawnName];
			else if (_Defenitions.Count > 0)
				def = _Defenitions.ElementAt(0).Value;

			if (def == null)
				return default(T);

			return def.Create<T>();
		}

		/// <summary>
		/// Up to ten draws try to avoid repeating the last name; if all ten match it, the repeat is
		/// accepted.
		/// </summary>
		public string CalcNextName()
		{
			string nextSpawn = "";

			for (int i = 0; i < 10; i++)
			{
				nextSpawn = Stage.RandomElement(_lastSpawnName);
				if (nextSpawn != _lastSpawnName)
				{
					_lastSpawnName = nextSpawn;
					return nextSpawn;
				}
			}
			_lastSpawnName = nextSpawn;
			return nextSpawn;
		}

		public void CalcNextSpawn()
		{

			string nextSpawn;
			bool isNewStage = false;
			
			if (_SpawnQueue.Count > 0)
			{
				SpawnElement<string> def = _SpawnQueue.Dequeue();
				nextSpawn = def.Def;
				_nextSpawnDis = def.Distance - _spawnGroupDistance;

			}
			else
			{
				nextSpawn = CalcNextName();

				// Passing the stage size swaps the pick for the stage's LastSpawn and moves to the
				// next stage, clamped so the final stage restarts itself.
				if (_stageDistance > Stage.TotalSize && Stage.LastSpawn != null)
				{
					nextSpawn = Stage.LastSpawn;

					var i = _Stages.IndexOf(Stage);
					i++;
					if (i > _Stages.Count - 1) i = _Stages.Count - 1;
					Stage = _Stages[i];
					isNewStage = true;
					_firstSpawn = true;
				}

				// Gaps go 500 on the switching call, 1000 on the next call, then random.
				if (isNewStage)
					_nextSpawnDis = 500;
				else if (_firstSpawn)
				{
					_nextSpawnDis = 1000;
					_firstSpawn = false;
				}
				else
					_nextSpawnDis = GenRandomRange();

				// Example: a gap of 300 and group offsets 100 and 250 give a first gap of 400 and
				// a group distance of -300. When it spawns after about 400, the group distance is
				// about 100, so the next gap is 250 - 100 = 150, which keeps overshoot from piling
				// up.
				if (_Groups.ContainsKey(nextSpawn))
				{
					_Groups[nextSpawn].FillQueue(_SpawnQueue);
					SpawnElement<string> def = _SpawnQueue.Dequeue();
					nextSpawn = def.Def;

					float dist = _nextSpawnDis;
					_nextSpawnDis = def.Distance + dist;
					_spawnGroupDistance = -dist;
				}
			}

			if (_Defenitions.ContainsKey(nextSpawn))
			{
				_nextSpawn = _Defenitions[nextSpawn];
				return;
			}

			if (_Defenitions.Count > 0)
			{
				_nextSpawn = _Defenitions.ElementAt(0).Value;
				return;
			}

			_nextSpawn = null;
		}

		/// <summary>
		/// The result lies between MinSpawnDist and MinSpawnDist + MaxSpawnDist, so Max acts as the
		/// width; Min 200 and Max 300 give 200 to 500.
		/// </summary>
		private float GenRandomRange()
		{
			return Convert.ToSingle(r.NextDouble()) * Stage.MaxSpawnDist + Stage.MinSpawnDist;
		}

		/// <summary>
		/// Clearing the queue drops any unfinished group; StageId = 0 resets the stage counters
		/// before the first spawn is planned.
		/// </summary>
		public void Reset()
		{
			_totalDistance = 0;
			_distFromLastSpawn = 0;
			_stageDistance = 0;
			_nextSpawnDis = 0;
			_SpawnQueue.Clear();
			StageId = 0;
			CalcNextSpawn();
		}
	}
}
