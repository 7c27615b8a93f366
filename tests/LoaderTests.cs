/*
 * Reads the shipped Content XML files (spawn figures, spawn groups and level stages) and checks
 * that a RangeSpawn built from them moves through stages by distance. LoadSpawn wires the levels,
 * the groups and one instance definition per object name into a RangeSpawn, then resets it, which
 * the stage and weight tests need before pulling spawns.
 */
using System.Collections.Generic;
using System.Linq;
using Alretra.Pidgypoop;
using Alretra.Pidgypoop.Entitys;
using DDW.V2D;
using Xunit;

namespace Poopocalypse.Tests
{
    public class LoaderTests
    {
        static RangeSpawn<StaticEntity> LoadSpawn()
        {
            var spawn = new RangeSpawn<StaticEntity>();
            LevelLoader.LoadLevel("Content/levelinfo.xml", spawn);
            foreach (var m in SpawnGroupLoader.GetAll("Content/spawn-groups.xml"))
                spawn.AddGroup(m.Group, m.ObjectName, m.Distance);
            // Each spawnable name gets a bare Obstacle definition so PullSpawn can hand back an
            // instance named after it. Reset runs last, after levels, groups and definitions are
            // in place.
            foreach (string name in new[] { "target_punk", "target_woman", "target_businessguy", "target_officer", "target_richcar",
                "target_eiffelturm", "target_liberty", "enemy_soldier", "enemy_tank", "obstacle_house", "pickup_hp" })
                spawn.AddDef(name, new V2DInstanceDef(null, new V2DInstance { InstanceName = name }, typeof(Obstacle)));
            spawn.Reset();
            return spawn;
        }

        [Fact]
        public void ShippedSpawnFiguresAreRead()
        {
            var spawns = SpawnLoader.GetElements("Content/Spawn.xml");
            Assert.Equal(9, spawns.Count);
            Assert.True(spawns["target_eiffelturm"].Landmark);
            Assert.True(spawns["target_punk"].Human);
            Assert.Equal(0.3f, spawns["enemy_soldier"].ShootTime);
            Assert.Equal(15f, spawns["target_businessguy"].MaxHP);
        }

        [Fact]
        public void ShippedGroupsAreRead()
        {
            var members = SpawnGroupLoader.GetAll("Content/spawn-groups.xml");
            Assert.Equal(new[] { "target_punk", "target_woman", "target_officer" }, members.Select(m => m.ObjectName));
            Assert.All(members, m => Assert.Equal("group_street", m.Group));
            Assert.Equal(250f, members[1].Distance);
        }

        [Fact]
        public void StagesAdvanceAfterTheirSizeEndingWithTheirLandmark()
        {
            var spawn = LoadSpawn();
            Assert.Equal("paris", spawn.Stage.Name);
            Assert.Equal("suburb", spawn.Stage.Background);
            // The first stage lasts 20000 distance units, and nothing is ready to spawn at
            // distance zero.
            Assert.Equal(20000f, spawn.DistanceToSageEnd);
            Assert.False(spawn.IsSpawnReady());

            // One unit past the stage size. Pulling drains what is queued until the stage index
            // moves to 1, and another 501 units then yield that stage's landmark.
            spawn.AddDistance(20001);
            do Assert.NotNull(spawn.PullSpawn());       // members of a group picked before come first
            while (spawn.StageId == 0 && spawn.IsSpawnReady());
            Assert.Equal(1, spawn.StageId);
            Assert.Equal("town", spawn.Stage.Background);
            spawn.AddDistance(501);
            Assert.Equal("target_eiffelturm", spawn.PullSpawn().InstanceName);

            // StageId can be set directly, here jumping to the sixth stage.
            spawn.StageId = 5;
            Assert.Equal("newyork", spawn.Stage.Name);
        }

        [Fact]
        public void SpawnsComeFromTheStagesWeights()
        {
            var spawn = LoadSpawn();
            var names = new List<string>();
            // Ten units per step until 25 spawns have come out. All of them fall in stage 0, so
            // neither enemy_tank nor target_liberty may appear.
            while (names.Count < 25)                     // as the game: a step a frame, a spawn when one is ready
            {
                spawn.AddDistance(10);
                if (spawn.IsSpawnReady())
                    names.Add(spawn.PullSpawn().InstanceName);
            }
            Assert.Equal(0, spawn.StageId);
            Assert.DoesNotContain("enemy_tank", names);
            Assert.DoesNotContain("target_liberty", names);
        }
    }
}
