/*
 * Runs one player character in a 2D side-scroller built on Unity 2D physics and tk2d sprite
 * animation. It loads the collider, probe offsets and clips from the player data, reads input
 * flags from IngameUI on each physics step, and then sets velocity, jumps, and crush or fall
 * deaths. The character's skill can switch movement mode (fly or teleport hops), swap animation
 * clips, scale speed, toggle up-rock collisions, or fire a ball or missiles that demolish rocks.
 * InitPlayer must run before FixedUpdate or UpdatePlayer, because it sets data and the probes and
 * clips both of them read. FixedUpdate decides physics and state, while UpdatePlayer only picks
 * the clip and facing from the result.
 */
using UnityEngine;
using System.Collections;

public class Hero : MonoBehaviour
{
	/// <summary>
	/// Shared effect sprite for skill start, aura and teleport. Its library is switched to the
	/// character's own library for some skills and restored in InitPlayer from the one captured in
	/// Awake.
	/// </summary>
	public GameObject skillEffectObject;
	public GameObject dustObject;
	public GameObject safeObject;
	public tk2dTextMesh skillRemainText;

	public GameObject flyTargetObject;
	 
	private float jumpDuration;
	
	/// <summary>
	/// Horizontal speed picked each physics step: walk speed when grounded, air speed otherwise,
	/// times speedRate.
	/// </summary>
	private float moveVel;
	
	private bool isJump;
	
	/// <summary>
	/// Horizontal input direction: -1, 0 or 1. In fly mode it is only 0 or 1. UpdatePlayer also
	/// reads it to tell idle from moving.
	/// </summary>
	private float h;
	
	/// <summary>
	/// Both flags are cleared at the start of every FixedUpdate and set again from linecasts, so
	/// UpdatePlayer sees the results of the last physics step.
	/// </summary>
	private bool isGrounded;
	
	private bool isHeadHit;
	
	/// <summary>
	/// True while the trans skill runs. Head hits are then ignored and up rocks do not collide with
	/// the hero.
	/// </summary>
	private bool isTrans;

	private float maxSpeed;

	/// <summary>
	/// Probe offsets from the transform position, which sits at the collider's bottom. UpdateByID
	/// rebuilds them from the collider size. groundCenter2 reaches 4 units down and is used only by
	/// the hammer.
	/// </summary>
	private Vector3 groundLeft;
	private Vector3 groundRight;
	private Vector3 groundCenter;
	private Vector3 groundCenter2;
	private Vector3 headCheck;
	private Vector3 deadCheck;
	
	private tk2dSprite playerSprite;
	private tk2dSpriteAnimator playerAnimator;
	private tk2dSpriteAnimator playerDustAnimator;
	private tk2dSpriteAnimator playerSafeAnimator;
	private tk2dSpriteAnimator skillEffectAnimator;
	private tk2dSpriteAnimation skillEffectAnimation;
	
	/// <summary>
	/// X position captured at the start of each UpdatePlayer while the object is active; GetX
	/// returns it.
	/// </summary>
	private float lastX;
	
	/// <summary>
	/// Current clips. Skills swap these for skill variants, and EndSkill or EndPlay reload the base
	/// clips by name.
	/// </summary>
	private tk2dSpriteAnimationClip sitClip;
	private tk2dSpriteAnimationClip moveClip;
	private tk2dSpriteAnimationClip jumpClip;
	private tk2dSpriteAnimationClip stayClip;
	
	/// <summary>
	/// ST_ZOMBIE follows a crush under the rebirth skill and lasts until Rebirth. FixedUpdate skips
	/// all work in both ST_ZOMBIE and ST_DEAD.
	/// </summary>
	private enum STATE
	{
		ST_PLAY,
		ST_ZOMBIE,
		ST_DEAD,
	}
	
	private STATE state;
	
	/// <summary>
	/// -1 means no active skill. IsSkillActive treats only values of 1 or more as active.
	/// </summary>
	private int activeSkillID;
	
	/// <summary>
	/// These defaults are overwritten by InitPlayer from the player's speed stat.
	/// </summary>
	float maxWalkSpeed = 7.0f; 
	float maxFlySpeed = 6.0f;

	/// <summary>
	/// Applied once through AddForce in the physics step when a jump starts; gravityScale is
	/// GRAVITY_SCALE outside fly and teleport.
	/// </summary>
	float jumpForce = 580;
	float GRAVITY_SCALE = 4.0f;
	/// <summary>
	/// Magnitudes of the aim vectors used by fly mode and teleport hops.
	/// </summary>
	float skillFlySpeed = 10.0f;
	float skillTeleportSpeed = 25.0f;
	/// <summary>
	/// Speed multiplier: 1 normally and 2.5 during the speed skills.
	/// </summary>
	float speedRate = 1;
	
	private PlayerData data;
	
	private int currentID = -1;
	
	/// <summary>
	/// Exists only after LoadPlayer(true) for a character whose own skill is the stop skill, and is
	/// destroyed by LoadPlayer(false).
	/// </summary>
	private GameObject skillBG;
	private GameObject skillBGPrefab;
	
	void Start ()
	{
		
	}
	/// <summary>
	/// Set at the end of UpdateByID; EndPlay does nothing until a character has been loaded once.
	/// </summary>
	private bool isLoaded = false;
	static Vector3 safeOffset = new Vector3(0, 1.2f, 0);
	
	/// <summary>
	/// Caches the dust, safe and effect animators and hides their objects. It keeps the effect
	/// animator's original library so InitPlayer can restore it after skills swap it. The static
	/// Instance points at whichever Hero woke last.
	/// </summary>
	private void Awake(){ 
		playerDustAnimator = dustObject.GetComponent<tk2dSpriteAnimator>();
		playerSafeAnimator = safeObject.GetComponent<tk2dSpriteAnimator>();
		dustObject.SetActive(false);
		safeObject.SetActive(false);

		skillEffectAnimator = skillEffectObject.GetComponent<tk2dSpriteAnimator>();
		skillEffectObject.SetActive(false);
		skillEffectAnimation = skillEffectAnimator.Library;
	
		Instance = this;
	}

	public static Hero Instance = null;
    
    public float GetX(){
    	return lastX;
    }

	void UpdateDataByID()
	{
	}
	
	/// <summary>
	/// Sizes the box collider to the data and lifts its center by half the height, so the transform
	/// position marks the feet. For width 0.8 the foot probes sit at x = -0.39 and 0.39, 0.04 below
	/// the feet. The head probe stops 0.08 below the collider top. The crush probe runs from below
	/// the feet to 0.2 under the body's middle.
	/// </summary>
	void UpdateByID()
	{
		BoxCollider2D collider  = gameObject.GetComponent<BoxCollider2D>();
		collider.size = new Vector2(data.width, data.height);
		float adder = 0;
		// With the ice skill the collider and all ground probes are lowered by 0.04.
		if(data.GetSkillID() == PlayerData.SKILL_ICE)
		{
			adder = 0.04f;
		}
		collider.center = new Vector2(0, data.height/2 - adder);
		groundLeft = new Vector3(-collider.size.x/2+0.01f, -0.04f-adder, 0);
		groundRight = new Vector3(collider.size.x/2-0.01f, -0.04f-adder, 0);
		groundCenter = new Vector3(0, -0.04f-adder, 0);
		groundCenter2 = new Vector3(0, -4.0f-adder, 0);
		
		headCheck = new Vector3(0, collider.size.y-0.08f, 0);
		deadCheck = new Vector3(0, collider.size.y/2-0.2f, 0);
		
		playerSprite = GetComponent<tk2dSprite>();
		playerAnimator = GetComponent<tk2dSpriteAnimator>();
		playerSprite.scale = new Vector3(1,1,1);
		playerSprite.SortingOrder = 0;
		playerSprite.color = new Color(1,1,1,1);
		
		// For animId 3 this loads "char3Animation" from Resources; every clip lookup below reads
		// from that library.
		string lib = string.Format("char{0}Animation", data.animId);
        playerAnimator.Library = Resources.Load(lib, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		// Drops any completion callback left over from a previous character's skill clip.
		playerAnimator.AnimationCompleted=null; 
		
		gameObject.SetActive(true);
		moveClip = playerAnimator.GetClipByName("moveClip");

		stayClip = playerAnimator.GetClipByName("stayClip");
        
        jumpClip = playerAnimator.GetClipByName("jumpClip");
        // A character without a jump clip uses its move clip, and one without a sit clip uses its
        // stay clip.
        if(jumpClip == null)
		{
			jumpClip = moveClip;
		}
		sitClip = playerAnimator.GetClipByName("sitClip");
		if(sitClip == null)
		{
			sitClip = stayClip;
		}
		// Starts idle and clears skill and teleport flags, so a reload does not resume a pending
		// skill animation or hop.
		playerAnimator.Play(stayClip);
		
		isLoaded = true;
		isSkillClip = false;
		isTeleport = false;
		isTeleportMoving = false;
	}

	/// <summary>
	/// Sets up (isLoad true, from InitPlayer) or tears down (false, from EndPlay) objects tied to
	/// the character's own skill from data, not the active skill. Missiles are cached and hidden in
	/// both directions. The ball is shown on load and hidden on unload.
	/// </summary>
	void LoadPlayer(bool isLoad)
	{
		Debug.Log("LoadPlayer " + isLoad);
		switch(data.GetSkillID())
		{
		case PlayerData.SKILL_STOP:
			if(isLoad)
			{
				skillBGPrefab = Resources.Load("skill0BG") as GameObject;
				skillBG = Object.Instantiate(skillBGPrefab) as GameObject;
				skillBG.transform.parent = Map.Instance.BGPanel.transform;
				// The stop-skill background is parented to the map's background panel and placed
				// at half the view height.
				skillBG.transform.localPosition = new Vector3(0, GameController.VIEW_HEIGHT/2, 0);
			}
			else
			{
				if(skillBG != null)
				{
					Object.Destroy(skillBG);
					skillBG = null;
				}
			}
			break;
			
		case PlayerData.SKILL_ICE:
			break;
			
		case PlayerData.SKILL_SOCCER:
			// ballTf is cached only here, and UpdateBall and FixedUpdate use it only for soccer
			// characters.
			ballTf = GameController.Instance.ballAnim.gameObject.transform;
			GameController.Instance.ballAnim.Play(GameController.Instance.ballAnim.GetClipByName("ballClip"));
			ballTf.gameObject.SetActive(isLoad);
			break;
			
		case PlayerData.SKILL_ROBOT:
			missileTf1 = GameController.Instance.missileAnim1.gameObject.transform;
			missileTf1.gameObject.SetActive(false);
			missileTf2 = GameController.Instance.missileAnim2.gameObject.transform;
			missileTf2.gameObject.SetActive(false);
			break;
		}
	}
	
	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}
	
	/// <summary>
	/// Resets all per-run state for character id. It places the hero at (0.5, 6), restores a
	/// dynamic rigidbody with normal gravity, and re-enables up and down rock collisions. Data must
	/// be fetched first, because UpdateByID and LoadPlayer read it.
	/// </summary>
	public void InitPlayer(int id)
	{
		data = PlayerManager.Instance.GetDataByID(id);
        int lvl = User.Instance.GetPlayerLevel(id);
		
		state = STATE.ST_PLAY;
		transform.position = new Vector3(0.5f, 6, 0);
		lastX = 0;
		
		isJump = false;
		activeSkillID = -1;
		
		// A speed stat of 80 gives a walk speed of 80*7/80 = 7 and an air speed of 7*6/7 = 6.
		maxWalkSpeed = PlayerManager.Instance.GetPlayerSpeed(id, lvl) * 7/80;
		maxFlySpeed = maxWalkSpeed * 6/7;
		speedRate = 1;
		h = 0;
		isHeadHit = false;
		isGrounded = false;
		isTrans = false;
		isHammering = false;
		isBallShoot = false;
		isBallSkill = false;
		isMissile = false;
		rigidbody2D.isKinematic = false;
		rigidbody2D.gravityScale = GRAVITY_SCALE;
		rigidbody2D.velocity = new Vector2(0,0);
		// The cache flag is reset alongside the direct Physics2D calls, so later IgnoreUpRock
		// calls do not skip a real change.
		isIgnoreUpRock = false;
		Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, false);
		Physics2D.IgnoreLayerCollision(Map.Instance.downRockLayer, Map.Instance.defaultLayer, false);
		skillEffectAnimator.Library = skillEffectAnimation;
		skillEffectAnimator.AnimationCompleted=null;
		skillEffectObject.SetActive(false);
		skillRemainText.gameObject.SetActive(false);
		
		currentID = id;
		UpdateByID();
		UpdateDataByID();
		LoadPlayer(true);
		
	
	}
	
	/// <summary>
	/// Skills may have left skill clips in place, so the base clips are reloaded before the
	/// own-skill objects are unloaded.
	/// </summary>
	public void EndPlay()
	{
		if(isLoaded)
		{
			jumpClip = playerAnimator.GetClipByName("jumpClip");
			stayClip = playerAnimator.GetClipByName("stayClip");
			moveClip = playerAnimator.GetClipByName("moveClip");
			
			LoadPlayer(false);
		}
	}
	
	/// <summary>
	/// Replays only when the clip changes, or when force is set to restart the same clip. Leaving
	/// the jump clip means landing, so a dust puff plays at the hero and hides itself when done.
	/// </summary>
	void PlayClip(tk2dSpriteAnimationClip clip, bool force=false)
	{
		if(playerAnimator.CurrentClip != clip)
		{
			if(playerAnimator.CurrentClip == jumpClip)
			{
				
				playerDustAnimator.transform.position = gameObject.transform.position;
				playerDustAnimator.gameObject.SetActive(true);
				playerDustAnimator.AnimationCompleted=DustAnimationCompleted; 
				playerDustAnimator.Play();
			}
			playerAnimator.Play(clip);
		}
		else if(force)
		{
			playerAnimator.Play(clip);
		}
		

	}
	
	/// <summary>
	/// True while a skill clip plays on the hero. UpdatePlayer then stops choosing clips, and a
	/// crush does not start another hulk smash. The completion callbacks below clear it.
	/// </summary>
	private bool isSkillClip=false;
	/// <summary>
	/// isTeleport spans from Teleport until the exit effect ends or EndSkill runs. isTeleportMoving
	/// covers only the kinematic flight between targets. teleportCount counts the targets picked so
	/// far.
	/// </summary>
	private bool isTeleport;
	private bool isTeleportMoving;
	private int teleportCount;
	
	/// <summary>
	/// Installed as the hero's AnimationCompleted when a skill clip starts, so finishing the clip
	/// unlocks normal clip selection.
	/// </summary>
	void SkillAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		isSkillClip=false;
	}
	
	void SkillHammerAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		isSkillClip=false;
		isHammering = false;
	}
	
	void SkillSoccerAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		isSkillClip=false;
	}
	
	void SkillMissileAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		isSkillClip=false;
	}
	
	/// <summary>
	/// After the speed transformation clip ends, the speed aura effect starts.
	/// </summary>
	void SkillSpeedUpAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		isSkillClip=false;
		ShowSkillEffect(PlayerData.SKILL_SPEED);
	}


	
	void DustAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		a.gameObject.SetActive(false);
	}
	
	void SafeAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		a.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Plays the safe animation 1.2 units above the hero; skipped while in zombie state.
	/// </summary>
	public void ShowSafe()
	{
		if(state == STATE.ST_ZOMBIE)
		{
			return;
		}
		playerSafeAnimator.transform.position = gameObject.transform.position + safeOffset;
		playerSafeAnimator.gameObject.SetActive(true);
		playerSafeAnimator.AnimationCompleted=SafeAnimationCompleted; 
		playerSafeAnimator.Play();
	}
	
	/// <summary>
	/// Returns at once if the object is inactive. During zombie state, a skill clip, a teleport or
	/// a ball shot, clip choice is skipped: a teleport only updates facing, the others only move
	/// the ball or missiles. Otherwise exact zero velocity with no input gives stay, or sit under a
	/// rock. Moving gives move on ground or in fly mode, and jump in the air.
	/// </summary>
	public void UpdatePlayer()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}
		lastX = gameObject.transform.position.x;
		if(state == STATE.ST_ZOMBIE || isSkillClip || isTeleport || isBallSkill) //zombie, isSkill, isTel, isBallSkill
		{
			if(isTeleport)
				UpdateAnimDirection();
			else
				UpdateBall();

			return;
		}
		
		if(rigidbody2D.velocity.x == 0 && rigidbody2D.velocity.y == 0 && h == 0 )
		{
			if(isHeadHit)
			{
				// With the shield, speed, speed2 and hulk skills a rock overhead does not switch to
				// the sit clip.
				if(activeSkillID != PlayerData.SKILL_SPEED && activeSkillID != PlayerData.SKILL_SPEED2 && activeSkillID != PlayerData.SKILL_SHIELD && activeSkillID != PlayerData.SKILL_HULK)
					PlayClip(sitClip, false);
			}
			else
			{
				PlayClip(stayClip, false);
			}
		}
		else
		{
			if(isGrounded)
			{
				PlayClip(moveClip, false);
			}
			else if(activeSkillID == PlayerData.SKILL_FLY)
			{
				PlayClip(moveClip, false);
			}
			else
			{
				PlayClip(jumpClip, false);
			}
		}

		UpdateBall();
		UpdateAnimDirection();
	}
	
	/// <summary>
	/// Positions the ball by the current clip, using playerSprite.scale.x (+1 or -1) as the facing
	/// sign. A shot ball moves ballVelX across and 12 units up per second. Active missiles climb at
	/// 6 per second, or 5 across and 5 up.
	/// </summary>
	void UpdateBall()
	{
		if(data.GetSkillID() == PlayerData.SKILL_SOCCER)
		{
			ballTf.localScale = new Vector3(playerSprite.scale.x, 1, 1);
			if(isBallShoot)
			{
				ballTf.position = ballTf.position + new Vector3(ballVelX * Time.deltaTime, 12 * Time.deltaTime, 0);
			}
			else
			{
				if(playerAnimator.CurrentClip == jumpClip)
				{
					ballTf.position = transform.position + new Vector3(playerSprite.scale.x*0.24f, 0.35f, 0);
					GameController.Instance.ballAnim.Play();
				}
				else if(playerAnimator.CurrentClip == moveClip)
				{
					// The sine wobble keeps balldistX between 0 and 0.2, so while running the ball
					// swings 0.3 to 0.5 units ahead of the hero.
					balldistX = Mathf.Sin(Time.time * 15) * 0.1f + 0.1f;
					balldistY = 0;
					ballTf.position = transform.position + new Vector3(playerSprite.scale.x*(0.3f+balldistX), 0.1f+balldistY, 0);
					GameController.Instance.ballAnim.Play();
				}
				else if(playerAnimator.CurrentClip == stayClip)
				{
					ballTf.position = transform.position + new Vector3(playerSprite.scale.x*0.22f, 0.07f, 0);
					GameController.Instance.ballAnim.Stop();
				}
			}
		}
		else if(data.GetSkillID() == PlayerData.SKILL_ROBOT)
		{
			if(isMissile)
			{
				missileTf1.position = missileTf1.position + new Vector3(0, 6 * Time.deltaTime, 0);
				missileTf2.position = missileTf2.position + new Vector3(5 * Time.deltaTime, 5  * Time.deltaTime, 0);
			}
		}
	}
	
	Transform ballTf;
	Transform missileTf1;
	Transform missileTf2;
	
	float ballVelX;
	float balldistX = 0;
	float balldistY = 0;
	
	/// <summary>
	/// Faces the sprite by the sign of horizontal velocity. At zero it keeps the last facing, which
	/// the ball offset and shot direction read.
	/// </summary>
	void UpdateAnimDirection()
	{
		if(rigidbody2D.velocity.x > 0)
		{
			playerSprite.scale = new Vector3(1,1,1);
		}
		else if(rigidbody2D.velocity.x < 0)
		{
			playerSprite.scale = new Vector3(-1,1,1);
		}
	}
	
	[HideInInspector]
	public Rock flyTargetRock;
	Vector3 flyTargetVector;
	float flyVelX = 0;
	float flyVelY = 0;
	
	bool isHammering;
	public bool isBallShoot;
	public bool isBallSkill;
	bool isMissile;
	
	/// <summary>
	/// Aims fly mode at a point above rock. h is the rock's top, and h2 averages h + 0.5 with 12 *
	/// GRID_SCALE * 0.5. The direction is scaled to skillFlySpeed: an offset of (3, 4) gives
	/// velocity (6, 8). The local h shadows the input field h, which stays unchanged. The marker
	/// object moves to the aim point.
	/// </summary>
	public void UpdateFlyTarget(Rock rock)
	{
		flyTargetRock = rock;
		float h = flyTargetRock.transform.position.y + flyTargetRock.GetGridHeight() * Map.GRID_SCALE * 0.5f;
		float h2 = (h + 0.5f + 12 * Map.GRID_SCALE * 0.5f)*0.5f;
		float distX = flyTargetRock.transform.position.x - transform.position.x;
		float distY = h2 - transform.position.y;
		flyVelX = skillFlySpeed * distX / Mathf.Sqrt(distX*distX + distY*distY);
		flyVelY = skillFlySpeed * distY / Mathf.Sqrt(distX*distX + distY*distY);
		
		flyTargetObject.transform.position = new Vector3(flyTargetRock.transform.position.x, h2, flyTargetRock.transform.position.z);
	}
	
	/// <summary>
	/// Starts one rock right of the rock Map reports and steps right up to 8 more times while the
	/// next rock exists and is active, so the target lies at most 9 rocks ahead. The aim point is
	/// that rock's top, reached at skillTeleportSpeed. Each call adds one to teleportCount.
	/// </summary>
	public void UpdateTeleportTarget()
	{
		Rock rock = Map.Instance.GetCollideRock(false);
		flyTargetRock = rock.rightRock;
		for(int i = 0; i < 8; i ++)
		{
			if(flyTargetRock.rightRock != null && flyTargetRock.rightRock.IsActive())
			{
				flyTargetRock = flyTargetRock.rightRock;
			}
			else
			{
				break;
			}
		}
		float h = flyTargetRock.transform.position.y + flyTargetRock.GetGridHeight() * Map.GRID_SCALE * 0.5f;
		float h2 = h;
		float distX = flyTargetRock.transform.position.x - transform.position.x;
		float distY = h2 - transform.position.y;
		
		flyTargetVector = new Vector3(flyTargetRock.transform.position.x, h2);
		
		flyVelX = skillTeleportSpeed * distX / Mathf.Sqrt(distX*distX + distY*distY);
		flyVelY = skillTeleportSpeed * distY / Mathf.Sqrt(distX*distX + distY*distY);
		
		flyTargetObject.transform.position = new Vector3(flyTargetRock.transform.position.x, h2, flyTargetRock.transform.position.z);
		teleportCount++;
	}
	
	/// <summary>
	/// Clears the ground and head flags and then stops for dead or zombie heroes. Fly mode and
	/// teleport mode set velocity directly and return before any probe runs. The normal path runs
	/// probes and crush rules, checks projectile hits and falls, then handles jumping, horizontal
	/// speed, up-rock collisions and the skill button.
	/// </summary>
	void FixedUpdate ()
	{
		isGrounded = false;
		isHeadHit = false;
		if(state == STATE.ST_DEAD || state == STATE.ST_ZOMBIE)
		{
			return;
		}
		float jumpSpeed = 0;
		IngameUI.Instance.CheckMoveControl();

		// With the fly skill the hero moves only along the aim vector toward the target rock and
		// only while right is held; left stops it.
		if(activeSkillID == PlayerData.SKILL_FLY)
		{
			if(IngameUI.Instance.isLeft)
			{
				h=0;
			}
			else if(IngameUI.Instance.isRight)
			{
				h=1;
			}
			else
			{
				h=0;
			}
		
			if(IsOut())
			{
				SetDead();
				return;
			}
			
			// Once the hero passes the target rock's x, aiming moves to the next rock to the right
			// and the velocity is recomputed.
			if(flyTargetRock)
			{
				if(transform.position.x > flyTargetRock.gameObject.transform.position.x)
				{
					UpdateFlyTarget(flyTargetRock.rightRock);
				}
			}
			// Velocity is the aim vector times h. Since StartSkill made the body kinematic with no
			// gravity, releasing right stops the hero in mid-air.
			rigidbody2D.velocity = new Vector2(flyVelX * h, flyVelY * h);
			return;
		}
		else if(activeSkillID == PlayerData.SKILL_3D)
		{
			if(IsOut())
			{
				SetDead();
				return;
			}
			
			// On reaching the target x, the hero snaps to it. Teleport picks target 1 and the
			// first arrival picks target 2. teleportCount is then 2, so the second arrival ends
			// the teleport: two hops in all.
			if(isTeleportMoving)
			{
				rigidbody2D.velocity = new Vector2(flyVelX, flyVelY);
				
				if(transform.position.x >= flyTargetVector.x)
				{
					transform.position = flyTargetVector;
					
					if(teleportCount >= 2)
					{
						OnTeleportMovingEnd(true);
					}
					else
					{
						UpdateTeleportTarget();
					}
				}
			}
			
			return;
		}
		
		// Foot probes test only the down-rock layer and head and crush probes only the up-rock
		// layer. An up rock reaching into the lower half of the body counts as a crush.
		RaycastHit2D leftDownHit = Physics2D.Linecast(transform.position, transform.position + groundLeft, 1<<Map.Instance.downRockLayer);
		RaycastHit2D rightDownHit = Physics2D.Linecast(transform.position, transform.position + groundRight, 1<<Map.Instance.downRockLayer);
		isGrounded = leftDownHit || rightDownHit;
		
		RaycastHit2D upHit = Physics2D.Linecast(transform.position, transform.position + headCheck, 1<<Map.Instance.upRockLayer);
		RaycastHit2D deadHit = Physics2D.Linecast(transform.position + groundCenter, transform.position + deadCheck, 1<<Map.Instance.upRockLayer);
		
		RaycastHit2D hitBall;
		RaycastHit2D hitMissile;
		// The shot ball and the first missile use a short 0.1-unit upward cast. The second
		// missile's cast runs from the hero to the missile. A default RaycastHit2D has no
		// collider, so its checks below fail.
		if(isBallShoot)
		{
			hitBall = Physics2D.Linecast(ballTf.position, ballTf.position + new Vector3(0, 0.1f, 0), 1<<Map.Instance.upRockLayer);
			hitMissile = new RaycastHit2D();
		}
		else if(isMissile)
		{
			hitBall = Physics2D.Linecast(missileTf1.position, missileTf1.position + new Vector3(0, 0.1f, 0), 1<<Map.Instance.upRockLayer);
			hitMissile = Physics2D.Linecast(transform.position, missileTf2.position + new Vector3(0, 0.1f, 0), 1<<Map.Instance.upRockLayer);
		}
		else
		{
			hitBall = new RaycastHit2D();
			hitMissile = new RaycastHit2D();
		}
		
		isHeadHit = upHit;
		if(isTrans)
		{
			isHeadHit = false;
		}
		// Falling out is computed here but applied after the projectile checks, so a projectile
		// hit in the same step still demolishes its rock.
		bool isOut = IsOut();
		if(deadHit)
		{
			// A crush counts only while grounded; an up rock touching the hero in the air does
			// nothing here.
			if(!isGrounded )
			{

			}
			else
			{
				if(!isTrans)
				{
					if(activeSkillID == PlayerData.SKILL_SHIELD)
					{
						Rock rock = deadHit.collider.gameObject.GetComponent<Rock>();
						if(rock)
						{
							rock.Demolish();
							Map.Instance.CreateRockFrag(transform.position.x - 0.5f, transform.position.y + 2);
							Map.Instance.CreateRockFrag(transform.position.x + 0.5f, transform.position.y + 2);
							// After the shield skill breaks a crushing rock, the up rock slide is
							// stopped.
							Map.Instance.SetUpRockSlide(false);
						}
					}
					else if(activeSkillID == PlayerData.SKILL_HULK)
					{
						
						if(!isSkillClip)
							DoHulk();
					}
					else
					{

						// The rebirth skill turns a crush into a zombie state that revives later; any
						// other skill, or none, ends the run.
						if(activeSkillID == PlayerData.SKILL_REBIRTH)
						{
							SetZombie();
						}
						else
							SetDead();
						return;
					}
				}
			}
		}
		else if(isHeadHit)
		{
			if(!isGrounded )
			{
				
			}
			else
			{
				if(activeSkillID == PlayerData.SKILL_SHIELD)
				{
					Rock rock = upHit.collider.gameObject.GetComponent<Rock>();
					if(rock)
					{
						rock.Demolish();
						Map.Instance.CreateRockFrag(transform.position.x - 0.5f, transform.position.y + 2);
						Map.Instance.CreateRockFrag(transform.position.x + 0.5f, transform.position.y + 2);
					}
				}
				else if(activeSkillID == PlayerData.SKILL_HULK)
				{
					
					if(!isSkillClip)
						DoHulk();
				}
			}
		}
		
		
		// A ball hit ends the shot and the soccer skill, and ChangeBall restores the normal ball
		// clip at the end of the frame. A missile hit hides that missile, and isMissile clears
		// only when both are hidden, so missiles cannot be fired again before then.
		if(hitBall.collider)
		{
			Rock rock = hitBall.collider.gameObject.GetComponent<Rock>();
			
			if(rock)
			{
				Util.d("demolish ball");
				rock.DemolishUp();
			
				Transform ballTf = isBallShoot? this.ballTf: this.missileTf1;
				Map.Instance.CreateRockFrag(ballTf.position.x - 0.5f, ballTf.position.y );
				Map.Instance.CreateRockFrag(ballTf.position.x + 0.5f, ballTf.position.y);
				if(isBallShoot)
				{
					isBallShoot = false;
					isBallSkill = false;
					StartCoroutine(ChangeBall());
				}
				
				if(isMissile)
				{
					missileTf1.gameObject.SetActive(false);
					if(!missileTf1.gameObject.activeSelf && !missileTf2.gameObject.activeSelf)
					{
						isMissile=false;
					}
				}
			}
		}
		if(hitMissile.collider)
		{
			Rock rock = hitMissile.collider.gameObject.GetComponent<Rock>();
			
			if(rock)
			{
				Util.d("demolish ball");
				rock.DemolishUp();
				Transform ballTf = missileTf2;
				Map.Instance.CreateRockFrag(ballTf.position.x - 0.5f, ballTf.position.y );
				Map.Instance.CreateRockFrag(ballTf.position.x + 0.5f, ballTf.position.y);
				missileTf2.gameObject.SetActive(false);
				if(!missileTf1.gameObject.activeSelf && !missileTf2.gameObject.activeSelf)
				{
					isMissile=false;
				}
			}
		}
		
		if(isOut)
		{
			SetDead();
			return;
		}
		
		// This class clears the UI jump flag only when a jump fires, so a press made in the air is
		// kept here until the hero lands with no rock overhead.
		if(!isHeadHit && isGrounded && IngameUI.Instance.isJump)
		{
			isJump = true;
			jumpDuration = Time.deltaTime;
		}
		else
		{
			isJump=false;
			jumpDuration = 0;
		}
		

		if(isHeadHit)
		{
			h = 0;
		}
		else if(IngameUI.Instance.isLeft)
		{
			h = -1;
		}
		else if(IngameUI.Instance.isRight)
		{
			h = 1;
		}
		else
		{
			h = 0;
		}

		if(isJump)
		{ 
			jumpSpeed = jumpForce;

			isJump = false;
			IngameUI.Instance.isJump = false;
			GameController.Instance.PlaySound(AudioManager.Instance.jump, 1);
		}
		
		// Grounded during a speed skill with walk speed 7: 7 * 2.5 = 17.5.
		moveVel = (isGrounded ? maxWalkSpeed : maxFlySpeed) * speedRate;
		
		if(jumpSpeed != 0)
		{
			rigidbody2D.AddForce(new Vector2(0, jumpSpeed));
		}
		
		// Only the horizontal velocity is overwritten, so gravity and the jump force still shape
		// the vertical motion.
		rigidbody2D.velocity = new Vector2(moveVel * h, rigidbody2D.velocity.y);
		
		// && binds before ||, so up rocks are ignored when pinned on the ground or during trans,
		// and restored otherwise.
		if(isHeadHit && isGrounded || isTrans)
		{
			IgnoreUpRock(true);
		}
		else
		{
			IgnoreUpRock(false);
		}
		
		// Only hammer, soccer and robot react to the skill button, and each is blocked by its own
		// flag until the previous use finishes. The button flag is consumed whatever the skill.
		if(IngameUI.Instance.isSkill)
		{
			if(data.GetSkillID() == PlayerData.SKILL_HAMMER && !isHammering)
			{
				isHammering = true;
				PlayClip(playerAnimator.GetClipByName("skillClip"), true);
				isSkillClip = true;
				playerAnimator.AnimationCompleted=SkillHammerAnimationCompleted;
				
				GameController.Instance.PlaySound(AudioManager.Instance.hammer, 1);
				
				
				// The hammer casts 4 units down. The rock breaks at frame event 4 of the skill
				// clip, through a closure that captures the rock, and this handler replaces any
				// earlier one.
				RaycastHit2D downHit = Physics2D.Linecast(transform.position, transform.position + groundCenter2, 1<<Map.Instance.downRockLayer);
				if(downHit)
				{
					Rock rock = downHit.collider.gameObject.GetComponent<Rock>();
					if(rock)
					{
						playerAnimator.AnimationEventTriggered= (arg1, arg2, frames) => 
						{
							if(frames == 4)
							{
									
								rock.DemolishDown();
								Map.Instance.CreateRockFrag(transform.position.x - 0.5f, transform.position.y - 0.5f);
								Map.Instance.CreateRockFrag(transform.position.x + 0.5f, transform.position.y - 0.5f);
							}
						};
					}
				}
			}
			else if(data.GetSkillID() == PlayerData.SKILL_SOCCER && !isBallSkill)
			{
				isBallSkill = true;
				isBallShoot = false;
				playerAnimator.Stop();
				PlayClip(playerAnimator.GetClipByName("skillClip"), true);
				isSkillClip = true;
				ballTf.gameObject.SetActive(false);
				GameController.Instance.PlaySound(AudioManager.Instance.soccer, 1);
				playerAnimator.AnimationCompleted=SkillSoccerAnimationCompleted;
				// At frame event 4 the ball reappears at the hero's launch point and is shot.
				// Facing right gives ballVelX 12; facing left gives 0, so it rises straight up.
				playerAnimator.AnimationEventTriggered= (arg1, arg2, frames) => 
						{
							if(frames == 4)
							{
								if(!isBallShoot)
								{
									ballTf.gameObject.SetActive(true);
									isBallShoot = true;
									if(playerSprite.scale.x > 0)
									{
										ballVelX = 12;
									}
									else
									{
										ballVelX = 0;
									}
									GameController.Instance.ballAnim.Play("ballskillClip");
									ballTf.position = transform.position + new Vector3(playerSprite.scale.x*0.26f, 0.35f, 0);
								}
							}
						};
			
			}
			else if(data.GetSkillID() == PlayerData.SKILL_ROBOT && !isMissile)
			{
				Debug.Log("Missile!!!");
				// Missiles start 1 unit above the hero, one directly above and one 1 unit to the
				// right.
				isMissile=true;
				missileTf1.gameObject.SetActive(true);
				missileTf1.position = transform.position + new Vector3(0, 1, 0);
				missileTf2.gameObject.SetActive(true);
				missileTf2.position = transform.position + new Vector3(1, 1, 0);
				
				PlayClip(playerAnimator.GetClipByName("skillClip"), true);
				isSkillClip = true;
				playerAnimator.AnimationCompleted=SkillMissileAnimationCompleted;
				GameController.Instance.PlaySound(AudioManager.Instance.missile, 1);
			}
			
			IngameUI.Instance.isSkill = false;
		}

	}
	
	IEnumerator ChangeBall()
	{
		// Waiting for the end of the frame lets the ball clip switch after the current frame's
		// updates.
		yield return new WaitForEndOfFrame();
		GameController.Instance.ballAnim.Play(GameController.Instance.ballAnim.GetClipByName("ballClip"));
	}
	
	/// <summary>
	/// Picks the first hop target, then hides the hero's renderer and plays the start effect. The
	/// body stays dynamic until Teleport1AnimationCompleted makes it kinematic and starts the hop.
	/// A second call while teleporting is ignored.
	/// </summary>
	void Teleport()
	{
		if(isTeleport)
		{
			return;
		}
		
		
		teleportCount = 0;
		UpdateTeleportTarget();
		
		Util.d("teleport");
		isTeleport = true;
		PlayClip(stayClip, false);
		skillEffectAnimator.gameObject.SetActive(true);
		skillEffectAnimator.Library = playerAnimator.Library;
		skillEffectAnimator.Play("skill1Clip");
		skillEffectObject.transform.localPosition = new Vector3(0, 0, 0);
		skillEffectAnimator.AnimationCompleted = Teleport1AnimationCompleted;
		renderer.enabled = false;
	}

	void Teleport1AnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		Util.d("teleport 1 comp");
		skillEffectAnimator.gameObject.SetActive(false);
		isTeleportMoving = true;
		rigidbody2D.isKinematic = true;
		rigidbody2D.gravityScale = 0;
	}
	
	/// <summary>
	/// showAnim true, from the natural end of the hops, plays the exit effect and leaves isTeleport
	/// set until that effect completes. False, from EndSkill, clears it at once. Both restore a
	/// dynamic body with normal gravity and zero velocity.
	/// </summary>
	void OnTeleportMovingEnd(bool showAnim)
	{
		Util.d("OnTeleportMovingEnd");
		
		if(showAnim)
		{
			skillEffectAnimator.gameObject.SetActive(true);
			skillEffectAnimator.Library = playerAnimator.Library;
			skillEffectAnimator.Play("skill2Clip");
			skillEffectObject.transform.localPosition = new Vector3(0, 0.5f, 0);
			skillEffectAnimator.AnimationCompleted = Teleport2AnimationCompleted;
		}
		else
		{
			skillEffectAnimator.gameObject.SetActive(false);
			isTeleport = false;
		}
		rigidbody2D.isKinematic = false;
		rigidbody2D.gravityScale = GRAVITY_SCALE;
		isTeleportMoving = false;
		rigidbody2D.velocity = new Vector2(0,0);
	}

	/// <summary>
	/// Reveals the hero and reports the end of the 3D skill to GameController.
	/// </summary>
	void Teleport2AnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		Util.d("teleport 2 comp");
		isTeleport = false;
					
		
		skillEffectAnimator.gameObject.SetActive(false);
		renderer.enabled = true;
		
		GameController.Instance.EndSkill(PlayerData.SKILL_3D);
	}
	
	/// <summary>
	/// Out means more than half the visible height, SCREEN_HEIGHT / CAMERA_SCALE / 2, below the
	/// map's baseY. If that half-height were 5 and baseY 10, any y under 5 would count.
	/// </summary>
	public bool IsOut()
	{
		return Map.Instance.baseY - transform.position.y > GameController.SCREEN_HEIGHT/GameController.CAMERA_SCALE/2;
	}
	
	public bool IsDead()
	{
		return state == STATE.ST_DEAD;
	}

	/// <summary>
	/// Final state: FixedUpdate no longer runs its body, and up rocks stop colliding with the hero.
	/// </summary>
	void SetDead()
	{
		state = STATE.ST_DEAD;
		rigidbody2D.velocity = Vector2.zero;
		IgnoreUpRock(true);
		Util.d("DEAD");
		GameController.Instance.Vibrate();
		GameController.Instance.PlaySound(AudioManager.Instance.die, 0.5f);
	}

	/// <summary>
	/// Invoked 0.3 s after StartSkill. It plays the transformation clip, which shows the aura when
	/// done, then swaps in the skill clips at 2.5 times speed. SetSpeedUp2 skips the
	/// transformation.
	/// </summary>
	void SetSpeedUp()
	{
		PlayClip(playerAnimator.GetClipByName("skillClip"), false);
		isSkillClip = true;
		

		playerAnimator.AnimationCompleted = SkillSpeedUpAnimationCompleted;
	
		jumpClip = playerAnimator.GetClipByName("skillJumpClip");
		stayClip = playerAnimator.GetClipByName("skillStayClip");
		moveClip = playerAnimator.GetClipByName("skillMoveClip");
		SetSpeedRate(2.5f);
	}
	
	void SetSpeedUp2()
	{
		jumpClip = playerAnimator.GetClipByName("skillJumpClip");
		stayClip = playerAnimator.GetClipByName("skillStayClip");
		moveClip = playerAnimator.GetClipByName("skillMoveClip");
		SetSpeedRate(2.5f);
	}
	
	void SetSlow(bool isSlow)
	{
		Map.Instance.SetSlow(isSlow);
	}
	
	/// <summary>
	/// Invoked 2 s after SetZombie. It resumes the skill clip stopped there, and its completion
	/// calls Rebirth.
	/// </summary>
	void Rebirth0()
	{
		Util.d("Rebirth0");
		
		playerAnimator.Play();
		playerAnimator.AnimationCompleted = RebirthAnimationCompleted;
	}
	
	void RebirthAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		playerAnimator.AnimationCompleted = null;
		
		Rebirth();
	}
	
	/// <summary>
	/// Returns the hero to play with up-rock collisions back on, and reports the end of the rebirth
	/// skill.
	/// </summary>
	void Rebirth()
	{
		state = STATE.ST_PLAY;
		IgnoreUpRock(false);
		Util.d("ZOMBIE REBIRTH");
		
		GameController.Instance.EndSkill(PlayerData.SKILL_REBIRTH);
	}
	/// <summary>
	/// Acts only from play state. It freezes the hero, lets up rocks pass through, and shows the
	/// skill clip held by Stop. It asks Map for 4 extra stop time and halts the up-rock slide.
	/// </summary>
	void SetZombie()
	{
		if(state == STATE.ST_PLAY)
		{
			state = STATE.ST_ZOMBIE;
			rigidbody2D.velocity = Vector2.zero;
			IgnoreUpRock(true);
			Util.d("DEAD ZOMBIE");
			skillEffectObject.SetActive(false);
			
			
			PlayClip(playerAnimator.GetClipByName("skillClip"), false);
			
			playerAnimator.Stop();
			Invoke("Rebirth0", 2);
			
			Map.Instance.SetExtraStopDuration(4);
			Map.Instance.SetUpRockSlide(false);
	
			GameController.Instance.PlaySound(AudioManager.Instance.die, 0.5f);
		}
	}
	
	public bool IsSkillActive()
	{
		// Both -1 and 0 count as no active skill here.
		return activeSkillID >= 1;
	}
	
	public int GetActiveSkill()
	{
		return activeSkillID;
	}
	
	/// <summary>
	/// The same ID is ignored. Otherwise the old skill is ended before the new one starts, so its
	/// clip swaps, physics settings and layer toggles do not carry over. Passing -1 just ends the
	/// current skill.
	/// </summary>
	public void SetActiveSkill(int skillID)
	{
		if(skillID == activeSkillID)
		{
			return;
		}
		EndSkill(activeSkillID);
		activeSkillID = skillID;
		
		StartSkill(activeSkillID);
		Util.d("SetActiveSkill " + skillID);
	}
	
	
	/// <summary>
	/// -1 plays the generic start effect 0.4 above the hero, and each listed skill has its own clip
	/// and offset. Branches that switch to the character's library look clips up there. Effects
	/// without a completion callback stay visible until something else hides them.
	/// </summary>
	void ShowSkillEffect(int skillID=-1)
	{
		
		skillEffectAnimator.gameObject.SetActive(true);
		if(skillID == -1)
		{
			skillEffectAnimator.Play("skillStartClip");
			skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
			skillEffectObject.transform.localPosition = new Vector3(0, 0.4f, 0);
		}
		else if(skillID == PlayerData.SKILL_GEM)
		{
			skillEffectAnimator.Library = playerAnimator.Library;
			skillEffectAnimator.Play("skillClip");
			skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
			skillEffectObject.transform.localPosition = new Vector3(0, 1.2f, 0);
		}
		else if(skillID == PlayerData.SKILL_REBIRTH)
		{
			skillEffectAnimator.Library = playerAnimator.Library;
			skillEffectAnimator.Play("skillFxClip");
			skillEffectObject.transform.localPosition = new Vector3(0, 1.1f, 0);
			skillEffectAnimator.AnimationCompleted = null;
		}
		else if(skillID == PlayerData.SKILL_SPEED)
		{
			skillEffectAnimator.Library = playerAnimator.Library;
			skillEffectAnimator.Play("skillFxClip");
			skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
			skillEffectObject.transform.localPosition = new Vector3(0, 0, 0);
		}
		else if(skillID == PlayerData.SKILL_SPEED2)
		{
			skillEffectAnimator.Play("skillStartClip");
			skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
			skillEffectObject.transform.localPosition = new Vector3(0, 0.4f, 0);
		}
		else if(skillID == PlayerData.SKILL_SLOW)
		{
			skillEffectAnimator.Play("skillStartClip");
			// The slow effect chains from the start clip into the character's skillClip, which
			// stays up until EndSkill hides it.
			skillEffectAnimator.AnimationCompleted =  (arg1, arg2) => 
							{
								skillEffectAnimator.Library = playerAnimator.Library;
								skillEffectAnimator.Play("skillClip");
								skillEffectAnimator.AnimationCompleted = null;
								skillEffectObject.transform.localPosition = new Vector3(0, 0, 0);
							};
		}
		else if(skillID == PlayerData.SKILL_HULK)
		{
			skillEffectAnimator.Play("skillStartClip");
			skillEffectAnimator.AnimationCompleted = SkillEffectAnimationCompleted;
			skillEffectObject.transform.localPosition = new Vector3(0, 0.4f, 0);
		}
	}
	
	void SkillEffectAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
	{
		a.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows a countdown only for the last 5 seconds, floored and clamped at 0: 4.7 shows "4", and
	/// -0.3 shows "0".
	/// </summary>
	public void UpdateSkill()
	{
		float remain = GameController.Instance.skillDuration;
		if(remain < 0)
		{
			remain = 0;
		}
		if(remain <= 5)
		{
			skillRemainText.text  = Mathf.Floor(remain).ToString();
			skillRemainText.gameObject.SetActive(true);
		}
		else
		{
			skillRemainText.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Plays the skill sound for any real ID, then applies per-skill setup that EndSkill reverses.
	/// </summary>
	void StartSkill(int skillID)
	{
		if(skillID != -1)
		{
			GameController.Instance.PlaySound(AudioManager.Instance.skill, 1);
		}
		switch(skillID)
		{
			case -1:
				break;
			
			case PlayerData.SKILL_REBIRTH:
				ShowSkillEffect(skillID);
				break;
			case PlayerData.SKILL_HINT:
				ShowSkillEffect();
				jumpClip = playerAnimator.GetClipByName("skillJumpClip");
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				break;
			case PlayerData.SKILL_STOP:
				// skillBG exists only if LoadPlayer created it for a character whose own skill is
				// the stop skill.
				skillBG.gameObject.SetActive(true);
				Map.Instance.Blink();
				
				break;
			case PlayerData.SKILL_ICE:
				ShowSkillEffect();
				
				Map.Instance.Blink();
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				// Ice uses its move clip for jumps too.
				jumpClip = moveClip;
				break;
			case PlayerData.SKILL_SPEED:
				// Set at once so clip selection freezes during the 0.3 s before the transformation
				// clip plays.
				isSkillClip = true;
				Invoke("SetSpeedUp", 0.3f);
				break;
			case PlayerData.SKILL_SPEED2:
				ShowSkillEffect(skillID);
				Invoke("SetSpeedUp2", 0.1f);
				break;
			case PlayerData.SKILL_FLY:
				ShowSkillEffect();
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				// Fly mode drives velocity directly in FixedUpdate, so gravity and dynamics are
				// turned off.
				rigidbody2D.isKinematic = true;
				rigidbody2D.gravityScale = 0;
				break;
			case PlayerData.SKILL_3D:
				Teleport();
				break;
			case PlayerData.SKILL_SHIELD:
				ShowSkillEffect();
				jumpClip = playerAnimator.GetClipByName("skillJumpClip");
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				break;
			case PlayerData.SKILL_GEM:
				ShowSkillEffect(skillID);
				break;
			case PlayerData.SKILL_SLOW:
				ShowSkillEffect(PlayerData.SKILL_SLOW);
				SetSlow(true);
				break;
			case PlayerData.SKILL_TRANS:
				SetTrans(true);
				break;
			case PlayerData.SKILL_HAMMER:
				ShowSkillEffect();
				jumpClip = playerAnimator.GetClipByName("skillJumpClip");
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				break;
			case PlayerData.SKILL_HULK:
				ShowSkillEffect(skillID);
				jumpClip = playerAnimator.GetClipByName("skillJumpClip");
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				break;
			case PlayerData.SKILL_SOCCER:
                break;
            case PlayerData.SKILL_ROBOT:
				ShowSkillEffect();
				jumpClip = playerAnimator.GetClipByName("skillJumpClip");
				stayClip = playerAnimator.GetClipByName("skillStayClip");
				moveClip = playerAnimator.GetClipByName("skillMoveClip");
				sitClip = playerAnimator.GetClipByName("skillSitClip");
				break;
		}
	}
	
	
	/// <summary>
	/// Hides the countdown and undoes what StartSkill changed for prevSkillID. For 3D it snaps to
	/// the current target if still in flight, ends the hop without the exit effect, and shows the
	/// hero again.
	/// </summary>
	void EndSkill(int prevSkillID)
	{
		skillRemainText.gameObject.SetActive(false);

		switch(prevSkillID)
		{
			case -1:
				break;
			
			case PlayerData.SKILL_HINT:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				break;
			case PlayerData.SKILL_STOP:
				skillBG.gameObject.SetActive(false);
				break;
			case PlayerData.SKILL_ICE:
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				jumpClip = moveClip;
				break;
			case PlayerData.SKILL_SPEED:
			case PlayerData.SKILL_SPEED2:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				SetSpeedRate(1);
				break;
			case PlayerData.SKILL_FLY:
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				rigidbody2D.gravityScale = GRAVITY_SCALE;
				rigidbody2D.isKinematic = false;
				break;
			case PlayerData.SKILL_3D:
				if(isTeleportMoving)
				{
					transform.position = flyTargetVector;
				}
				OnTeleportMovingEnd(false);

				renderer.enabled = true;
				break;
			case PlayerData.SKILL_SHIELD:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				break;
			case PlayerData.SKILL_SLOW:
				skillEffectAnimator.gameObject.SetActive(false);
				SetSlow(false);
				break;
			case PlayerData.SKILL_TRANS:
				SetTrans(false);
				break;
			case PlayerData.SKILL_HAMMER:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				break;
			case PlayerData.SKILL_HULK:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				break;
			case PlayerData.SKILL_SOCCER:
				break;
				
			case PlayerData.SKILL_ROBOT:
				jumpClip = playerAnimator.GetClipByName("jumpClip");
				stayClip = playerAnimator.GetClipByName("stayClip");
				moveClip = playerAnimator.GetClipByName("moveClip");
				sitClip = playerAnimator.GetClipByName("sitClip");
				break;
		}
	}
	
	
	/// <summary>
	/// A gem counts only when gem.Hit() returns true. Checking on stay as well as on enter lets a
	/// gem still overlapping the hero be collected.
	/// </summary>
	void OnTriggerStay2D(Collider2D coll)
	{
		if(coll.gameObject.tag == "GEM")
		{
			Gem gem = coll.gameObject.GetComponent<Gem>();
			if(gem)
			{
				if(gem.Hit())
				{
					GameController.Instance.PlaySound(AudioManager.Instance.get, 1);
					GameController.Instance.AddGem(gem.GetID(), 1);
				}
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.tag == "GEM")
		{
			Gem gem = coll.gameObject.GetComponent<Gem>();
			if(gem)
			{
				if(gem.Hit())
				{
					GameController.Instance.PlaySound(AudioManager.Instance.get, 1);
					GameController.Instance.AddGem(gem.GetID(), 1);
				}
			}
		}
		else 
		if(coll.gameObject.tag == "GEMBOX")
		{
			// Gem boxes react only when the hero first enters them.
			GemBox gembox = coll.gameObject.GetComponent<GemBox>();
			if(gembox)
			{
				gembox.Hit();
			}
		}
	}
	
	
	
	void SetSpeedRate(float speedRate)
	{
		this.speedRate = speedRate;
	}
	
	/// <summary>
	/// Trans draws the hero at 0.4 alpha above other sprites at sorting order 1, and turns off
	/// up-rock collisions.
	/// </summary>
	void SetTrans(bool tr)
	{
		Util.d("SetTrans " + tr);
		isTrans = tr;
		if(tr)
		{
			IgnoreUpRock(true);
			playerSprite.color = new Color(1,1,1,0.4f);
			playerSprite.SortingOrder = 1;
		}
		else
		{
			IgnoreUpRock(false);
			playerSprite.color = new Color(1,1,1,1);
			playerSprite.SortingOrder = 0;
		}
	}
	
	/// <summary>
	/// Caches the last setting so repeated calls skip Physics2D; only up rocks against the default
	/// layer are toggled. Any direct IgnoreLayerCollision call must keep this flag in step, as
	/// InitPlayer does.
	/// </summary>
	bool isIgnoreUpRock = false;
	void IgnoreUpRock(bool ignore)
	{
		
		if(isIgnoreUpRock == ignore)
		{
			return;
		}
		
		isIgnoreUpRock = ignore;
		
		
		Physics2D.IgnoreLayerCollision(Map.Instance.upRockLayer, Map.Instance.defaultLayer, ignore);
	}
	
	/// <summary>
	/// Plays the hulk clip, with isSkillClip blocking another smash until it ends, triggers Map's
	/// hulk action, and puffs dust 1 unit above the hero.
	/// </summary>
	void DoHulk()
	{
		isSkillClip = true;
		PlayClip(playerAnimator.GetClipByName("skillClip"), false);
		playerAnimator.AnimationCompleted=SkillAnimationCompleted;

		Map.Instance.DoHulk();

		
		playerDustAnimator.transform.position = gameObject.transform.position + new Vector3(0,1,0);
		playerDustAnimator.gameObject.SetActive(true);
		playerDustAnimator.AnimationCompleted=DustAnimationCompleted; 
		playerDustAnimator.Play();
		
		
	}
}
