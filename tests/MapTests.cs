// Map, the core of the play: its sections, holes, gems and clean-up, through the host's scenes.
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Checks how map sections are laid, what a half hole and an off-screen hole do, how a gem box
/// spills, and what is left after a run ends, by stepping frames and host commands through Play.
/// Tests that need a kind of hole rewrite every phase's MapData through AllPhases before StartRun,
/// so the run begins with the changed data. Each test holds its own Play in a using block, so
/// Dispose resets the engine and deletes that test's save folder.
/// </summary>
public class MapTests
{
	/// <summary>
	/// Rocks in inactive objects are left out, so only the rocks of the current map are counted.
	/// </summary>
	static Rock[] Rocks()
	{
		return Engine.AllObjects().Select(o => o.GetComponent<Rock>()).Where(r => r && r.gameObject.activeInHierarchy).ToArray();
	}

	/// <summary>
	/// The phase of GetData(100) is taken as the last phase index; if it is 7, change is applied to
	/// phases 0 through 7.
	/// </summary>
	static void AllPhases(System.Action<MapData> change)
	{
		for (int i = 0; i <= MapManager.Instance.GetData(100).phase; i++)
		{
			change(MapManager.Instance.GetData(i));
		}
	}

	[Fact]
	public void ALaidSectionHasOneHoleAndLinkedPairsOnTheirLayers()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			Rock[] rocks = Rocks();
			Rock[] ups = rocks.Where(r => r.IsUp()).ToArray();
			// Each up rock has exactly one counterpart, so the total is twice the up count; the
			// next line checks that the pairing points both ways.
			Assert.Equal(ups.Length * 2, rocks.Length);
			Assert.All(ups, r => Assert.Same(r, r.counterRock.counterRock));
			Assert.All(ups, r => Assert.Equal(Map.Instance.upRockLayer, r.gameObject.layer));
			Assert.All(ups, r => Assert.Equal(Map.Instance.downRockLayer, r.counterRock.gameObject.layer));
			Assert.Single(ups, r => r.IsHole());
			// Walks the rightRock chain from the leftmost up rock: a rock at grid x 4 with width 3
			// must be followed by one at grid x 7.
			Rock left = ups.OrderBy(r => r.GetX()).First();
			int linked = 1;
			for (Rock r = left; r.rightRock; r = r.rightRock, linked++)
			{
				Assert.Equal(r.GetLeftUpGridX() + r.GetGridWidth(), r.rightRock.GetLeftUpGridX());
				Assert.Same(r, r.rightRock.leftRock);
			}
			// linked starts at 1 for the leftmost rock, so equality means the chain reaches every
			// up rock with no break.
			Assert.Equal(ups.Length, linked);
			Assert.True(ups.Max(r => r.GetX()) > Camera.main.transform.position.x + GameController.VIEW_WIDTH / 2);
		}
	}

	[Fact]
	public void InAHalfHoleTheHeroCrouchesAndLives()
	{
		using (Play p = new Play())
		{
			AllPhases(d => d.holeHalfPercent = 100);
			p.StartRun();
			// Waits at most 600 frames for ST_DOWN_PREPARE, the state in which the slam's hole is
			// looked up.
			for (int i = 0; i < 600 && Game.GetPlayState() != GameController.PLAY_STATE.ST_DOWN_PREPARE; i++)
			{
				Engine.Frame();
			}
			Assert.True(Play.Hole().IsHalf());
			Play.ToHole();
			for (int i = 0; i < 600 && Game.GetPlayState() != GameController.PLAY_STATE.ST_DOWN_STOP; i++)
			{
				Engine.Frame();
			}
			// One more frame after ST_DOWN_STOP before the hero's state and clip are read.
			Engine.Frame();
			Assert.False(Hero.Instance.IsDead());
			Assert.Equal("sitClip", Hero.Instance.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		}
	}

	[Fact]
	public void AHoleBeyondTheEdgeShowsTheArrowAndTheEndMovesTheCameraThere()
	{
		using (Play p = new Play())
		{
			AllPhases(d => { d.holeOutPercent = 100; d.holeLeftPercent = 0; });
			p.StartRun();
			// After one slam, 1.5 seconds brings play to ST_UP_STOP with the next hole laid
			// outside the view.
			p.SurviveSlams(1);
			p.Do("wait 1.5");
			Assert.Equal(GameController.PLAY_STATE.ST_UP_STOP, Game.GetPlayState());
			Assert.True(Map.Instance.IsHoleOut());
			Rock hole = Map.Instance.GetOutScreenHoleRock();
			Assert.Same(Play.Hole(), hole);
			Assert.True(hole.GetX() > Camera.main.transform.position.x + GameController.VIEW_WIDTH / 2);
			Assert.True(IngameUI.Instance.rightArrow.activeSelf);
			p.DieInRun();
			// With precision 1, the camera must settle 2 units left of the hole: a hole at x 30
			// gives a camera x of 28.0.
			Assert.Equal(hole.GetX() - 2, Camera.main.transform.position.x, 1);
		}
	}

	[Fact]
	public void AGemBoxSpillsGemsOfItsCharacter()
	{
		using (Play p = new Play())
		{
			AllPhases(d => d.gemData.turns = Enumerable.Repeat(Gem.GEM_DROP_RARE, 5).ToArray());
			p.StartRun();
			GemBox box = Engine.AllObjects().Select(o => o.GetComponent<GemBox>()).First(b => b && b.IsActive());
			// Gems already active are recorded so that only newly spilled ones remain after
			// Except.
			Gem[] before = Engine.AllObjects().Select(o => o.GetComponent<Gem>()).Where(g => g && g.IsActive()).ToArray();
			// Puts the box 0.4 above the hero so the two touch on the next frames.
			box.transform.position = Hero.Instance.transform.position + new Vector3(0, 0.4f, 0);
			p.Do("wait 0.1");
			Gem[] spilled = Engine.AllObjects().Select(o => o.GetComponent<Gem>()).Where(g => g && g.IsActive()).Except(before).ToArray();
			Assert.NotEmpty(spilled);
			// All spilled gems share a single ID.
			Assert.Single(spilled.Select(g => g.GetID()).Distinct());
			p.Do("wait 1");
			Assert.False(box.IsActive());
		}
	}

	[Fact]
	public void CleanUpAndInitPlayLeaveNothingFromTheRunBefore()
	{
		using (Play p = new Play())
		{
			p.StartRun();
			p.SurviveSlams(3);
			p.DieInRun();
			// From the dead hero through the share screen and back into a new run.
			p.Do("click shareMenuButton", "wait 1", "click playButton", "wait 1");
			Assert.Equal(GameController.STATE.ST_PLAY, Game.GetState());
			Rock[] rocks = Rocks();
			// Every rock sits below x 20, so the map was laid again from its start and not carried
			// on from the old run.
			Assert.All(rocks, r => Assert.True(r.GetX() < 20));
			Assert.Single(rocks, r => r.IsUp() && r.IsHole());
			// At rest every ceiling hangs the slam's travel (5 units) over its floor, the hole's 1 higher.
			Assert.All(rocks.Where(r => r.IsUp()), r => Assert.Equal(r.IsHole() ? 6 : 5,
				r.transform.position.y - r.GetGridHeight() * Map.GRID_SCALE / 2
				- r.counterRock.transform.position.y - r.counterRock.GetGridHeight() * Map.GRID_SCALE / 2, 2));
			// Gems from the old run farther out than x 20 must not remain active.
			Assert.DoesNotContain(Engine.AllObjects(), o => o.GetComponent<Gem>() && o.activeInHierarchy && o.transform.position.x > 20);
			Assert.Equal(0, Game.GetSlamCount());
		}
	}
}
