/*
 * Enemy that walks toward the attack wall, attacks on arrival, and reacts to the player's
 * interactions. Each frame it advances position, stops at its attack line and starts a melee
 * attack or bomber explosion. It also bounces off the screen edge and the blender's slanted wall,
 * and dies on entering the blender, landing hard or touching a grounded enemy after a catapult.
 * Damage, removal and reparenting go through the PlayViewController found by name
 * "ViewController", whose enemyArray and enemySpawned count it also reads or changes.
 */
using UnityEngine;
using Galrovio;
using Holoville.HOTween;
public class Enemy : MonoBehaviour
{
	private tk2dSprite theSprite;
	private tk2dSpriteAnimator theAnimator;
	private PlayViewController theViewController;
	
	public float initialSpeed;
	public float damage;
	public float attackRange;
	public float attackRangeRandom;
	public float groundOffset;
	public float bodyWidth;
	public int moneyVar;
	
	public bool isMelee;
	public bool isBomber;
	public bool pickupImmune;
	
	public AudioClip attackSound;
	
	public string normalAnimationName;
	public string attackAnimationName;
	
	[HideInInspector] public float dx, dy;
	[HideInInspector] public float dir, speed;
	[HideInInspector] public float grabOffsetRatio = 0.5f;
	
	[HideInInspector] public bool falling, pickedUp, attacking, dead, autoPickedUp;
	[HideInInspector] public bool insideBlenderCounter, invincible, deleteMe, isGusted, isCatapulted;
	[HideInInspector] public bool isBouncingOffBlenderWall;
	[HideInInspector] public bool blenderAbove, blenderInside;
	
	
	void Awake () 
	{
		theSprite = GetComponent<tk2dSprite>();
		theAnimator = GetComponent<tk2dSpriteAnimator>();
		theViewController = GameObject.Find("ViewController").GetComponent<PlayViewController>();
		
		theAnimator.Play(normalAnimationName);
		
		// Each instance shifts its attack range by an offset from
		// Math2.NumberBetween(-attackRangeRandom, attackRangeRandom), so enemies stop at different
		// distances.
		attackRange = attackRange + Math2.NumberBetween(-attackRangeRandom, attackRangeRandom);
	}
	
	public void HandleEnterFrame(float dt)
	{
		if (!pickedUp)
		{
			transform.position = new Vector3(transform.position.x + dx * dt, transform.position.y + dy * dt, transform.position.z);
			
			if (falling)
			{
				dy = dy - 900 * dt;
			}
			// Falling, gusted or already attacking enemies skip this; otherwise it snaps to the
			// attack line and halts once, since attacking then stays true.
			if (transform.position.x < Constants.attackWallX + attackRange && falling == false && isGusted == false && attacking == false)
			{
				transform.position = new Vector3(Constants.attackWallX + attackRange, transform.position.y, transform.position.z);
				dx = 0;
				
				attacking = true;
				
				// A bomber marks itself dead and immune first so no later blender or ground check
				// kills it again during its explosion.
				if (isBomber && dead == false)
				{
					dead = true;
					pickupImmune = true;
					invincible = true;
					StartBomberAnimation();
				}
				else
				{
					StartAttackAnimation();
				}
			}
		}
		
		if (transform.position.x - (bodyWidth/3) < 0)
		{
			transform.position = new Vector3(0 + (bodyWidth/3), transform.position.y, transform.position.z);
			if (dx < 0)
			{
				// An enemy whose sprite top reaches above y=235 rebounds at 15% speed; a shorter
				// one rebounds at 40%.
				if (transform.position.y + theSprite.GetBounds().size.y > 235)
				{
					dx = dx * -0.15f;
				}
				else
				{
					dx = dx * -0.4f;
				}
			}
		}
		//Blender Interracations
		if (transform.position.y > Constants.blenderHeight) {
			blenderAbove = true;
		} else {
			// Entry mirrors BloodParticle: a downward crossing of blenderHeight with x in (-24.5,
			// 94.5) puts the enemy inside.
			if (blenderAbove) {
				if (transform.position.x > -24.5f) {
					if (transform.position.x < 94.5f) {
						blenderInside = true;
						theViewController.MoveToUnderMap(gameObject);
					}
				}
			}
			blenderAbove = false;
		}
		
		if (blenderInside) {
			// insideBlenderCounter makes EnemyEnterBlender fire once, when a falling enemy first
			// drops below y=98.
			if (falling && !insideBlenderCounter) {
				if (transform.position.y < 98) {
					insideBlenderCounter = true;
					
					theViewController.EnemyEnterBlender(gameObject);
				}
			}
			
			Vector2 topLeft = new Vector2(99, 204);
			Vector2 botRight = new Vector2(87, 79);
			
			float slope = (topLeft.y - botRight.y) / (topLeft.x - botRight.x);
			
			float distToFace = topLeft.x - transform.position.x;
			float height = topLeft.y - transform.position.y;
			// Same wall line as BloodParticle, from (87,79) to (99,204): inside, the enemy is kept
			// at wallX - bodyWidth/3.
			if (distToFace - (bodyWidth/3) < height * (1/slope)) {
				transform.position = new Vector3(-(height /slope - topLeft.x) - (bodyWidth/3), transform.position.y, transform.position.z);
				if (dx > 0) {
					dx = dx * -0.4f;
				}
			}
			
			// Dying here passes true as the second KillMe argument; the landing kill below passes
			// false, true instead.
			if (transform.position.y < Constants.killHeight && !dead)	{
				transform.position = new Vector3(transform.position.x, Constants.killHeight, transform.position.z);
				
				theViewController.KillMe(gameObject, true, false);
			}
			
		} else if (falling || pickedUp) {
			// Only falling or held enemies collide with the outer wall, and auto-picked-up ones
			// pass through it; a leftward bounce sets isBouncingOffBlenderWall.
			if (!autoPickedUp) {
				Vector2 topLeft = new Vector2(99, 204);
				Vector2 botRight = new Vector2(87, 79);
			
				float slope = (topLeft.y - botRight.y) / (topLeft.x - botRight.x);
			
				float distToFace = topLeft.x - transform.position.x;
				float height = topLeft.y - transform.position.y;
			
				if (distToFace + (bodyWidth/3) > height * (1/slope)) {
					if(transform.position.y < Constants.blenderHeight) {
						transform.position = new Vector3(-(height /slope - topLeft.x) + (bodyWidth/3), transform.position.y, transform.position.z);
						if (dx < 0) {
							isBouncingOffBlenderWall = true;
							dx = dx * -0.4f;
						}
					}
				}
			}
		}
		
		//Ground Offset Interactions
		float groundOffsetTemp;
		// A groundOffset above 30 is treated as 0, so such enemies land at plain groundLevel.
		if (groundOffset > 30) {
			groundOffsetTemp = 0;
		} else {
			groundOffsetTemp = groundOffset;
		}
		// A hard landing needs the enemy right of the attack wall, falling downward and outside
		// the blender.
		if (transform.position.x > Constants.attackWallX && falling && dy < 0 && !blenderInside) {
			if (transform.position.y < groundOffsetTemp + Constants.groundLevel && !dead)  {
				transform.position = new Vector3(transform.position.x, groundOffsetTemp + Constants.groundLevel, transform.position.z);
				dy = 0;
				
				theViewController.KillMe(gameObject, false, true);
			}
		}
		
		if (isCatapulted) {
			// Iterates over the copy returned by GetRange, so KillMe changing enemyArray mid-loop
			// does not break the enumerator.
			foreach(GameObject enemyObj in theViewController.enemyArray.GetRange(0, theViewController.enemyArray.Count)) {
				Enemy enemy = enemyObj.GetComponent<Enemy>();
				float dist = Math2.GetDistance(transform.position, enemy.GetComponent<Transform>().position);
				
				// A catapulted enemy dies on coming within 20 units of a live, non-falling enemy
				// whose groundOffset exceeds 30; break stops after the first kill.
				if (enemyObj != gameObject && enemy.falling == false && dist < 20 && enemy.groundOffset > 30 && enemy.dead == false) {
					theViewController.KillMe(gameObject, false, true);
					break;
				}

			}
		}
	}
	
	public void StartNormalAnimation()
	{
		theAnimator.Play(normalAnimationName);
	}
	
	public void StartAttackAnimation()
	{
		// Assigning the handler with = replaces any earlier one, and AttackMe runs on every
		// animation event of the attack clip, so damage repeats while it loops.
		theAnimator.Play(attackAnimationName);
		
		//Attacking
		theAnimator.AnimationEventTriggered = (animator, clip, frame) => 
		{
			AttackMe();
		};
	}
	
	public void StartBomberAnimation()
	{
		// A bomber deals its damage at once, drops out of enemySpawned, and is removed only when
		// the clip completes.
		AttackMe();
		
		theViewController.enemySpawned -= 1;
		
		theAnimator.Play(attackAnimationName);
		theAnimator.AnimationCompleted = (animator, clip) => 
		{
			theViewController.RemoveBomber(gameObject);
		};
	}
	
	void AttackMe()
	{
		theViewController.DamageMe(damage);
		
		if (attackSound != null)
		{
			SoundSystem.PlayEffect(attackSound, 1);
		}
	}
	
	public void removeMe ()
	{
		theViewController.RemoveEnemy(gameObject);
	}
}
