using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The Magic family: what the ice and the poison mages' hits do to the enemies.
public partial class TowerLinesTests
{
	// The ice mage's hit freezes the Berserker for 3 s x 1.4 (magetower_bonusice at level 2): it stands still in the
	// frozen-mob block, which sits on its sprite and takes the sprite's larger side (64), until the block goes and
	// it walks on.
	[Fact]
	public void IceMageFreezesAnEnemyInABlockForTheSkilledTime()
	{
		var errors = Errors(() =>
		{
			Built("IceMageTower_lvl1", () => { stats.skills["magetower_bonusice"] = 2; Lines("IceMageTower"); }, new WaveSpec(5, 0, Berserker));
			RunUntil(() => Enemies().Any(e => e.isParalyze));
			var enemy = Enemies().Single();
			var at = enemy.transform.position;
			var block = enemy.GetComponentInChildren<Freeze>();
			Frames.Run(1);                                               // the block's Start
			Assert.Same(enemy.sprite.CurrentSprite.transform, block.transform.parent);
			Assert.Equal(64, block.transform.Find("BlockMy").particleSystem.startSize);
			Frames.RunFor(4);
			Assert.True(enemy.isParalyze);
			Assert.Equal(at, enemy.transform.position);
			Frames.RunFor(0.4f);                                         // past 4.2 s, before the next hit
			Assert.False(enemy.isParalyze);
			Assert.True(block == null);
			Assert.True(enemy.transform.position.x > at.x);
		});
		Assert.Empty(errors);
	}

	// The poison mage's first hit poisons the first Berserker, which loses a tick (3 to 5) before the next shot. The
	// second one leaves the road in the frame the tower's shot at it goes off: its unit is back in the pool, and the
	// shot goes to where it was picked (it threw in getTargetPosition).
	[Fact]
	public void PoisonMagePoisonsAnEnemyAndShootsAtTheSpotOfOneThatLeaves()
	{
		var errors = Errors(() =>
		{
			Built("PoisonMageTower_lvl1", () => Lines("PoisonMageTower"), new WaveSpec(3, 0, Berserker, Berserker));   // its first shot has hit the first Berserker
			var enemy = Enemies().Single();
			Assert.True(enemy.ContainsBuff(HumanEffect.EffectType.PoisonTowerEffect));
			var health = enemy.health;
			Frames.RunFor(1);                                            // the next shot is 1.6 s after the first
			Assert.InRange(health - enemy.health, 3, 5);
			RunUntil(() => Enemies().Length == 0);
		});
		Assert.Empty(errors);
	}
}
