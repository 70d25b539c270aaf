/*
 * Controls the player character in a Unity scene. Create loads a runner prefab by Type, and Init
 * copies that runner's tuning Context, sets the static This instance and builds its touch and key
 * input areas. Each Update advances play time and calls the current state delegate: run, jump,
 * dash, warp dash, miss or freeze. The run, jump and dash states move the runner and then call
 * CoState, which handles weapons, flick dash, map collision, camera, horizontal bounds, sprite
 * transform, animation and magnet radius, in that order. Position and velocity live in transP and
 * transV, and transform.position is written from them each frame. Item lists filled by outside
 * callers set the magnet radius, the runner's size and how damage is absorbed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class Runner : MonoBehaviour {
	/// <summary>
	/// Prefab names under the Resources "Prefab/" folder, indexed by (int)Type, so their order must
	/// match the Type enum.
	/// </summary>
	public static string[] runnerPrefs = {
		"Runner Abe",
		"Runner Guy-L",
		"Runner Tee",
		"Runner Daft-P",
		"Runner TJ",
		"Runner GW",
		"Runner HST"
	};

	/// <summary>
	/// One entry per runner, in the same order as Type and runnerPrefs.
	/// </summary>
	public static string[] saveKeys = {
		"R0 ABE",
		"R1 GuyL",
		"R2 Tee",
		"R3 DuctP",
		"R4 TJ",
		"R5 GW",
		"R6 HST"
	};

	/// <summary>
	/// Total counts the runners (7) and is not a loadable runner; every other value indexes
	/// runnerPrefs, saveKeys and context.
	/// </summary>
	public enum Type {
		ABE,
		GuyL,
		Tee,
		DuctP,
		TJ,
		GW,
		HST,
		Total
	}

	/// <summary>
	/// Per-runner tuning, in units per frame because the states add velocity once per Update. Unset
	/// bools default to false.
	/// </summary>
	public struct Context {
		/// <summary>
		/// jumpPower is the take-off speed; liftPower is added each frame while jump stays held on
		/// the way up; speedMax, speedDelta and speedBrake are the target horizontal speed and the
		/// largest accelerate and brake steps; gravityCo goes to Game.GravityDelta; climbPower goes
		/// to Map.CollisionSphere; rpcPenetration scales the push-back when a big runner breaks a
		/// Block.
		/// </summary>
		public float
			jumpPower,
			liftPower,
			speedMax,
			speedDelta,
			speedBrake,
			gravityCo,
			climbPower,
			rpcPenetration;
		public bool
			physicalReflect,
			airJump,
			moveLR,
			flickDash;
		/// <summary>
		/// Shrinks the collision radius while rising. Type.Tee skips this shrink even though its
		/// entry sets the value.
		/// </summary>
		public float jumpSmallR;
	};

	/// <summary>
	/// Indexed by (int)Type in enum order. Init copies the entry into ctx, because Context is a
	/// struct, so per-stage overrides such as moveLR leave this table unchanged.
	/// </summary>
	static Context[] context = {
		new Context {
			jumpPower			=3.75f,
			liftPower			=0.1875f,
			speedMax			=1.5f,
			speedDelta			=0.0375f,
			speedBrake			=0.01875f,
			gravityCo			=0.682f,
			climbPower			=8f,
			rpcPenetration		=0.33333334f,
			physicalReflect		=false,
			jumpSmallR			=0f
		},
		new Context {
			jumpPower			=4.375f,
			liftPower			=0.21875f,
			speedMax			=1.75f,
			speedDelta			=0.04375f,
			speedBrake			=0.021875f,
			gravityCo			=0.835f,
			climbPower			=8f,
			rpcPenetration		=0.25f,
			physicalReflect		=false,
			jumpSmallR			=0.75f
		},
		new Context {
			jumpPower			=5f,
			liftPower			=0.25f,
			speedMax			=2f,
			speedDelta			=0.0375f,
			speedBrake			=0.025f,
			gravityCo			=1f,
			climbPower			=8f,
			rpcPenetration		=0.125f,
			physicalReflect		=true,
			jumpSmallR			=0.75f,
		},
		new Context {
			jumpPower			=4.45f,
			liftPower			=0.1875f,
			speedMax			=1.875f,
			speedDelta			=0.05f,
			speedBrake			=0.025f,
			gravityCo			=0.835f,
			climbPower			=10f,
			rpcPenetration		=0.2f,
			physicalReflect		=false,
			airJump				=true,
			jumpSmallR			=0.75f
		},
		new Context {
			jumpPower			=4.375f,
			liftPower			=0.21875f,
			speedMax			=1.75f,
			speedDelta			=0.05f,
			speedBrake			=0.04375f,
			gravityCo			=0.835f,
			climbPower			=16f,
			rpcPenetration		=0.25f,
			physicalReflect		=false,
			airJump				=false,
			moveLR				=true,
			jumpSmallR			=1.5f
		},
		new Context {
			jumpPower			=4.7916665f,
			liftPower			=0.23958333f,
			speedMax			=1f + (11f/12f),
			speedDelta			=0.05f,
			speedBrake			=0.025f,
			gravityCo			=0.94f,
			climbPower			=7f,
			rpcPenetration		=0.16666667f,
			physicalReflect		=false,
			flickDash			=true,
			jumpSmallR			=0f
		},
		new Context {
			jumpPower			=4.375f,
			liftPower			=0.21875f,
			speedMax			=1.75f,
			speedDelta			=0.04375f,
			speedBrake			=0.021875f,
			gravityCo			=0.835f,
			climbPower			=8f,
			rpcPenetration		=0.25f,
			physicalReflect		=false,
			jumpSmallR			=0.75f
		},
	};

	/// <summary>
	/// These read from This, which Init sets, so calling them before any Create throws a
	/// NullReferenceException.
	/// </summary>
	public static Vector3 Position() { return This.transP; }
	public static float Radius() { return This.radius; }
	public static float ScaleLR() { return This.scaleLR; }

	public static GameObject LoadPrefab(Type runner) {
		return Instantiate(Resources.Load("Prefab/" + runnerPrefs[(int)runner], typeof(GameObject))) as GameObject;
	}

	public static Runner This { get; private set; }

	/// <summary>
	/// type is set before Init because Init indexes context with it.
	/// </summary>
	public static Runner Create(Type type) {
		Debug.Log(type);
		var prefab = LoadPrefab(type);

		var com = prefab.GetComponent<Runner>();
		com.type = type;
		com.Init();
		return com;
	}

	const float baseRadius	=7.5f;

	void Init() {
		animator = GetComponent<Animator>();
		spRender = GetComponent<SpriteRenderer>();
		This = this;

		ctx				=context[(int)type];
		// With this offset, ProcessCamera puts the camera at x 120 while the runner is still at
		// its prefab x. cameraLastX starts at 112 as the lowest camera x.
		cameraOffsetX	=120-transform.position.x;
		cameraLastX		=64+48;

		// In user worlds the stage setting overrides the runner's moveLR. Manual left/right
		// control gets offset 32, and auto-run gets 56.
		if (Game.IsUsersWorld()) {
			if (!Game.userStageAutoRun) {
				ctx.moveLR=true;
				cameraOffsetX=32;
			}
			else {
				ctx.moveLR=false;
				cameraOffsetX=56;
			}
		}

		transP			=transform.position;

		// Added after cameraOffsetX is computed, so a restart shifts the runner without changing
		// the camera offset.
		transP.x+=Game.restartX;
		
		radius					=baseRadius;
		scale					=1;
		scaleTarget				=1;

		stateMethod = StateRun;

		// Must come before the touch areas, because the fallback jump area is added through
		// UITouch.This.
		UITouch.Create();
		// Left, right and jump pads are created only here. ProcessMove reads touchLeft and
		// touchRight only when ctx.moveLR is true, so both exist whenever they are read.
		if (ctx.moveLR) {
			btnLeft						=(Instantiate(Resources.Load("Prefab/KeyPadLeft",typeof(GameObject))) as GameObject).GetComponent<UISpriteButton>();
			touchLeft					=btnLeft.area;
			touchLeft.keyCode			=KeyCode.LeftArrow;
			btnRight					=(Instantiate(Resources.Load("Prefab/KeyPadRight",typeof(GameObject))) as GameObject).GetComponent<UISpriteButton>();
			touchRight					=btnRight.area;
			touchRight.keyCode			=KeyCode.RightArrow;
			btnJump						=(Instantiate(Resources.Load("Prefab/KeyPadA",typeof(GameObject))) as GameObject).GetComponent<UISpriteButton>();
			touchJump					=btnJump.area;
			touchJump.keyCode			=KeyCode.UpArrow;
		}

		// An equipped weapon adds a B pad and a jump pad. If moveLR already made a jump pad,
		// touchJump now refers to this newer one.
		if (Game.weapon!=Game.Boost.Total) {
			btnWeapon						=(Instantiate(Resources.Load("Prefab/KeyPadB",typeof(GameObject))) as GameObject).GetComponent<UISpriteButton>();
			touchWeapon						=btnWeapon.area;
			touchWeapon.keyCode				=KeyCode.RightShift;
			WeaponKnife.initCombo();

			btnJump							=(Instantiate(Resources.Load("Prefab/KeyPadA",typeof(GameObject))) as GameObject).GetComponent<UISpriteButton>();
			touchJump						=btnJump.area;
			touchJump.keyCode				=KeyCode.UpArrow;
		}

		// With no pad created, a 360 by 240 touch area at the origin is used instead, so touchJump
		// is set on every path through Init.
		if (touchJump==null) {
			touchJump						=UITouch.This.AddTouchArea(new Vector2(0,0),360,240,5);
			touchJump.keyCode				=KeyCode.UpArrow;
		}

		// The shield keeps its prefab position as its offset from the runner. SetDamage destroys
		// it to absorb one hit.
		if (Game.equips[(int)Game.Boost.Candy]) {
			shield		=Instantiate(Resources.Load("Prefab/Shield",typeof(GameObject))) as GameObject;
			var localPos=shield.transform.position;
			shield.transform.parent=transform;
			shield.transform.localPosition=localPos;
		}
	}
	/// <summary>
	/// An x of 0 means no target, and StateWarpDash then falls freely instead.
	/// </summary>
	Vector2 warpTargetP;

	protected delegate void StateMethod();
		
	protected StateMethod stateMethod;
	/// <summary>
	/// Frame counter shared by StateDash and StateMiss; each resets it to 0 when it starts.
	/// </summary>
	protected int step;

	UISpriteButton btnJump;
	UISpriteButton btnLeft;
	UISpriteButton btnRight;
	UISpriteButton btnWeapon;
	public UITouch.TouchArea touchJump		{get; private set;}
	public UITouch.TouchArea touchLeft		{get; private set;}
	public UITouch.TouchArea touchRight		{get; private set;}
	public UITouch.TouchArea touchWeapon	{get; private set;}

	Animator animator;
	SpriteRenderer spRender;

	Type type;
	Context ctx;

	float cameraOffsetX;

	/// <summary>
	/// Logical position and per-frame velocity. ProcessTransform writes the sprite position from
	/// transP, half a scale unit lower.
	/// </summary>
	public Vector3 transP;
	public Vector2 transV;
	/// <summary>
	/// Facing, either 1 or -1. Only ProcessMove changes it, and only under moveLR.
	/// </summary>
	float scaleLR=1;

/// <summary>
/// While paused, only StateMiss keeps running, so the miss sequence finishes during the suspend set
/// by SetMiss. The first two frames count 1/60 s each instead of Time.deltaTime.
/// </summary>
public void Update() {
	if (!GameBehaviour.pause || stateMethod==StateMiss) {
		Game.playSec+=(Game.playFrame>=2) ? Time.deltaTime : 1f/60;
		Game.playFrame++;
		stateMethod();
	}
}
	/// <summary>
	/// keepingJumpTouch allows lift while jump is held from take-off. reboundJumpTouch stores a
	/// press made while falling, for a rejump on landing. airStepJumpTouch marks the air jump as
	/// used.
	/// </summary>
	bool keepingJumpTouch;
	bool reboundJumpTouch;
	bool airStepJumpTouch;
	/// <summary>
	/// landing is recomputed each frame by ProcessLandingMap. landingByOther is set by SetLanding
	/// and lasts one animation frame.
	/// </summary>
	bool landing;
	bool landingByOther;

	/// <summary>
	/// During a dash it counts the 10 dash frames down; afterwards it counts the 240-frame recovery
	/// down. At 0 a new dash is allowed.
	/// </summary>
	int flickDashFrame;
	const int flickDashRecoveryFrame=4*60;
	Gauge gauge;

	int blinkFrame;

	/// <summary>
	/// landing comes from the previous frame's collision pass. If the runner is not on ground it
	/// enters the jump state with no upward speed, so it falls.
	/// </summary>
	void StateRun() {
		transform.rotation=Quaternion.Euler(0,0,0);

		if (landing) {
			if (touchJump.Press()) {
				SetJump(true);
			}
		} else {
			SetJump(false);
		}
		ProcessMove();

		CoState();
	}

	/// <summary>
	/// For example, jumpPower 5 with the default co gives a take-off speed of 6.25.
	/// </summary>
	public void SetBigJump(float co=5f/4,int seID=8) {
		SetJump(true,seID);
		transV.y*=co;
	}

	/// <summary>
	/// With jump false, only the state and flags change and the vertical speed stays as it is.
	/// </summary>
	public void SetJump(bool jump,int seID=8) {
		stateMethod=StateJump;
		keepingJumpTouch=jump;
		reboundJumpTouch=false;
		airStepJumpTouch=false;
		if (jump) {
			transV.y=ctx.jumpPower;
			SoundManager.I.SoundPlay(seID);
			debugJumpStartY=transP.y;
		}
		transform.rotation=Quaternion.Euler(0,0,0);
	}

	/// <summary>
	/// On landing with a stored press and jump still held, the runner rejumps at jumpPower minus
	/// liftPower. The lift step below adds liftPower the same frame, so the total is jumpPower, for
	/// example 5 - 0.25 + 0.25. Otherwise StateRun runs at once and this state returns, so the
	/// frame is not processed twice.
	/// </summary>
	void StateJump() {
		if (landing) {
			transform.rotation=Quaternion.Euler(0,0,0);
			if (reboundJumpTouch && touchJump.Touch()) {
				keepingJumpTouch=true;
				reboundJumpTouch=false;
				airStepJumpTouch=false;
				transV.y=ctx.jumpPower-ctx.liftPower;
				SoundManager.I.SoundPlay(8);
				debugJumpStartY=transP.y;
			} else {
				stateMethod=StateRun;
				stateMethod();
				return;
			}
		}
		const float fallLevel	=-8;
		if (transP.y<fallLevel) {
			SetMiss(true);
			return;
		}

		// SinkJump: when falling at or below y 8, horizontal speed drops to 3/4 each frame and
		// vertical speed is reset; with gravityCo 1 it is 0.275 before ProcessMove adds gravity. A
		// press escapes, up to sinkJumpLimit (2) times until landing resets the count. The sound
		// plays every 16th frame.
		if (Game.equips[(int)Game.Boost.SinkJump] && sinkJumpCount<sinkJumpLimit && transP.y<=8 && transV.y<0) {
			transV.x*=3f/4;
			transV.y	=-1f/8;
			transV.y	+=0.4f*ctx.gravityCo;
			keepingJumpTouch=false;
			EffectSweat.Create(transP.x+Rand.FS()*4,transP.y+radius*(1/2f),radius/baseRadius);
			if ((Game.playFrame & 0xF)==0) {
				SoundManager.I.SoundPlay(29,0.8f);
			}

			if (touchJump.Press()) {
				keepingJumpTouch=true;
				reboundJumpTouch=false;
				airStepJumpTouch=false;
				sinkJumpCount++;
				transV.y=ctx.jumpPower-ctx.liftPower;
				SoundManager.I.SoundPlay(23);
			}
		}

		// The first press in the air gives 7/8 of jumpPower, for example 4.45 gives 3.89375. After
		// that the sprite spins 2160 degrees per second, in a direction set by the sign of
		// transV.x.
		if (ctx.airJump) {
			if (!airStepJumpTouch) {
				transform.rotation=Quaternion.Euler(0,0,0);
				if (touchJump.Press()) {
					airStepJumpTouch=true;
					keepingJumpTouch=true;
					reboundJumpTouch=false;
					transV.y=ctx.jumpPower*(7/8f);
					SoundManager.I.SoundPlay(8);
				}
			} else {
				var co=-360f*6;
				float rotZ=co*Time.deltaTime*(transV.x>0 ? 1 : -1);
				transform.Rotate(new Vector3(0,0,rotZ));
			}
		}

		// While rising, holding jump adds liftPower each frame. Once released, lift stays off
		// until the next jump sets keepingJumpTouch again. While falling, presses are ORed into
		// the stored rebound.
		if (transV.y>0) {
			if (keepingJumpTouch) {
				if (touchJump.Touch()) {
					transV.y+=ctx.liftPower;
				} else {
					keepingJumpTouch=false;
				}
			}
		} else {
			if (keepingJumpTouch && debugJumpStartY!=0) {
				Debug.Log("Jump Height "+(transP.y-debugJumpStartY));
				debugJumpStartY=0;
			}
			reboundJumpTouch|=touchJump.Press();
		}

		ProcessMove();

		CoState();
	}

	/// <summary>
	/// The dash runs 10 frames with no gravity, since ProcessMove is not called, and velocity
	/// decays 3% per frame. The callback passed to Attack does nothing.
	/// </summary>
	void StateDash() {
		if (step==0) {
			EffectDash.Create(new Vector2(transP.x-Rand.FU()*32,transP.y+Rand.FS()*16),transV*-3,40+Rand.FS()*16);
			transP+=(Vector3)transV;
			transV*=0.97f;
			transform.rotation=Quaternion.Euler(0,0,-45);
			AttackManager.This.Attack((Vector2)transP+transV*2,radius*4,
				4,
				(p)=>{
				}
			);
			if (--flickDashFrame==0) {
				step=1;
			}
		} else
		{ step++;
			transV.x+=(ctx.speedMax-transV.x)*0.25f;
			transP+=(Vector3)transV;
			transform.rotation=Quaternion.Euler(0,0,-30*step);
			if (step>=12) {
				transform.rotation=Quaternion.Euler(0,0,0);
				stateMethod=StateRun;
				step=0;
				flickDashFrame = flickDashRecoveryFrame;
				gauge=Gauge.Create();
			}
		}
		CoState();
	}

	/// <summary>
	/// Calling it again during a warp plays the sound at lower volume. The speed of 6 matters only
	/// on the no-target path; with a target it is recomputed at once.
	/// </summary>
	public void SetWarp(Vector2 targetP) {
		SoundManager.I.SoundPlay(18,stateMethod==StateWarpDash ? 0.4f : 0.8f);
		stateMethod=StateWarpDash;
		warpTargetP=targetP;
		transV=new Vector2(6f,0);
	}

	void StateWarpDash() {
		var co=-360f*6;
		transform.Rotate(0,0,co*Time.deltaTime);
		// Each frame the runner moves 1/6 of the remaining distance, capped at 6 units. For
		// example, 60 units away gives 10, which is capped to 6. The check uses the uncapped step,
		// so the warp ends within 3 units of the target without snapping to it. CoState is not run
		// on this path.
		if (warpTargetP.x!=0) {
			transV=(warpTargetP-(Vector2)transP)/6;
			float length=transV.magnitude;
			const float maxLength=6;
			if (length>maxLength) {
				transV*=maxLength/length;
			}
			transP+=(Vector3)transV;
			if (length<=0.5f) {
				SetJump(false);
				transV=Vector2.zero;
				transform.rotation=Quaternion.Euler(0,0,0);
			}
		}
		else {
			// Speed moves toward speedMax by at most 0.1 per frame, so going from 6 to 2 takes 40
			// frames.
			transV.x+=Mathf.Clamp(ctx.speedMax-transV.x,-0.1f,0.1f);
			transV.y+=Game.GravityDelta(transV.y,ctx.gravityCo);
			transP+=(Vector3)transV;
			ProcessLandingMap();
			if (landing) {
				transV.x=Mathf.Clamp(transV.x,-ctx.speedMax,ctx.speedMax);
				stateMethod=StateRun;
				transform.rotation=Quaternion.Euler(0,0,0);
			}

			const float fallLevel=-8;
			if (transP.y<fallLevel) {
				SetMiss(true);
				return;
			}
		}

		ProcessCamera();
		ProcessTransform();
		ProcessAnimation();
		MagnetUpdate();
	}

	/// <summary>
	/// Gravity is applied first, then horizontal control. In auto-run, speed rises by at most
	/// speedDelta and falls by at most speedBrake toward speedMax.
	/// </summary>
	void ProcessMove() {
		transV.y+=Game.GravityDelta(transV.y,ctx.gravityCo);
		if (!ctx.moveLR) {
			transV.x+=(ctx.speedMax-transV.x).Clamp(-ctx.speedBrake,ctx.speedDelta);
		} else {
			// Under moveLR, friction of speedDelta/4 acts first, then a held direction adds up to
			// 1.25 times speedDelta. For example, with speedDelta 0.05 at speed 1 holding right: 1
			// - 0.0125 + 0.0625 = 1.05. With no direction held, the total slowdown is 0.04375 per
			// frame.
			float df=1/4f;
			float deltaV;
			deltaV=ctx.speedDelta*df;
			transV.x+=(0-transV.x).Clamp(-deltaV,deltaV);
			if (touchRight.Touch()) {
				deltaV=ctx.speedDelta*(1+df);
				transV.x+=(ctx.speedMax-transV.x).Clamp(-deltaV,deltaV);
			scaleLR=1;
				animator.speed=3;
			} else if (touchLeft.Touch()) {
				deltaV=ctx.speedDelta*(1+df);
				transV.x+=(-ctx.speedMax-transV.x).Clamp(-deltaV,deltaV);
			scaleLR=-1;
				animator.speed=3;
			} else {
				deltaV=ctx.speedDelta*(7/8f -df);
				transV.x+=(0-transV.x).Clamp(-deltaV,deltaV);
				animator.speed=0;
			}
		}
		transP+=(Vector3)transV;
	}
	/// <summary>
	/// Collision runs before the camera so the camera follows the corrected position. The bounds
	/// check runs after the camera because it reads the new camera x. The transform is written
	/// last, so the sprite shows every correction.
	/// </summary>
	void CoState() {
		ProcessWeaponShot();
		ProcessDash();
		ProcessLandingMap();
		ProcessCamera();
		ProcessKeepOutX();
		ProcessTransform();
		ProcessAnimation();
		MagnetUpdate();
	}

	void ProcessWeaponShot() {
		if (Game.weapon != Game.Boost.Total) {
			switch (Game.weapon) {
			case Game.Boost.Knife:
				if (touchWeapon.Press()) {
					WeaponKnife.Create(transP.x+radius*scaleLR,transP.y,new Vector2(7*scaleLR,0));
				}
				break;
			// The bomb adds half the runner's horizontal speed and a quarter of its vertical
			// speed. For example, facing right with transV (2, 1) gives a bomb velocity of (4,
			// 2.75).
			case Game.Boost.Bomb:
				if (touchWeapon.Press()) {
					Vector2 v;
					v.x=3*scaleLR+transV.x*0.5f;
					v.y=2.5f   +transV.y*0.25f;
					WeaponBomb.Create(transP.x+radius*scaleLR,transP.y+radius,v);
				}
				break;
			// A press fires one beam and starts a 20-frame cooldown. Holding counts charge frames,
			// showing energy from frame 20 to 119 and a ring and sound at 120. Releasing after 120
			// fires 7 beams from -60 to +60 degrees around the facing, in 20-degree steps.
			case Game.Boost.Laser:
				if (laserElapse>0) {
					laserElapse--;
				} else if (touchWeapon.Press()) {
					float distance=28;
					float direction=scaleLR>=0 ? 0 : MathUtility.PI;
					WeaponLaser.Create(transform,distance,direction);
					laserElapse=laserReload;
					laserChargeFrame=0;
				}
				if (touchWeapon.Touch()) {
					laserChargeFrame++;
					if (laserChargeFrame>=laserReload) {
						if (laserChargeFrame<laserChargeNeeds) {
							EffectEnergy.Create(transform,radius/baseRadius*(3/4f));
						}
						if (laserChargeFrame%8==0) {
							EffectCharge.Create(transP.x,transP.y,radius*(3/2f)+28,8,0.8f+Rand.FU()*0.1f).gameObject.transform.parent=transform;
						}
					}
					if (laserChargeFrame==laserChargeNeeds) {
						EffectCharge.Create(transP.x,transP.y,radius*(3/2f)+80,8,0.8f).gameObject.transform.parent=transform;
						SoundManager.I.SoundPlay(16,6/10f);
					}
				} else {
					if (laserChargeFrame>=laserChargeNeeds) {
						float distance=28;
						const float totalAngle=MathUtility.PI*2/3;
						float direction=scaleLR>=0 ? 0 : MathUtility.PI;
						direction-=totalAngle/2;
						for(int count = -3; count <= 3; ++count) {
							WeaponLaser.Create(transform,distance,direction);
							direction+=totalAngle/(2*3);
						}
						laserElapse=laserReload;
					}
					laserChargeFrame=0;
				}
				break;
			}
		}
	}
	int laserElapse;
	const int laserReload=20;
	int laserChargeFrame;
	const int laserChargeNeeds=2*60;

	/// <summary>
	/// A rightward touch movement of at least 4 starts a dash at speed 6 and moves one step at
	/// once. Outside the dash, the counter counts recovery down and fills the gauge: 60 frames left
	/// gives a ratio of 0.75. At 0 the gauge is removed and the ready effect plays.
	/// </summary>
	void ProcessDash() {
		if (ctx.flickDash && stateMethod!=StateDash) {
			if (flickDashFrame==0) {
				if (touchJump.state==UITouch.State.Touch && touchJump.touchV.x>=4) {
					transV			=new Vector2(6f,0);
					transP			+=(Vector3)transV;
					flickDashFrame	=10;
					stateMethod		=StateDash;
					step			=0;
					EffectCharge.Create(transP.x,transP.y,radius*2+32,10/3,3/4f).gameObject.transform.parent=transform;
				}
			} else { if (--flickDashFrame>0) {
				if (gauge) {
					gauge.ratio=1-flickDashFrame/(float)flickDashRecoveryFrame;
				}
			} else {
				if (gauge) {
					Destroy(gauge.gameObject);
					gauge=null;
				}
				EffectCharge.Create(transP.x,transP.y,radius*2+32,10/3,3/4f).gameObject.transform.parent=transform;
			} }
		}
	}

	/// <summary>
	/// Two passes over every map let a push-out from one collision be checked again against the
	/// others. landing is set again in every frame's first pass.
	/// </summary>
	void ProcessLandingMap() {
		Vector2 normal;
		Vector2 stepBack;
		Vector2 collisionPoint;

		landing=false;
		for (int count=0;count<2;++count) {
		foreach (var map in Map.maps) {
			if (map) {
				var target			=new Vector2(transP.x,transP.y);
				var targetRadius	=radius;
				// While rising, a smaller circle shifted forward is used. For example, radius 7.5
				// with jumpSmallR 0.75 gives 6.75, moved 0.375 in the facing direction.
				if (transV.y>0 && type!=Type.Tee) {
					float smallR=ctx.jumpSmallR;
					target.x		+=scaleLR*smallR*0.5f;
					targetRadius	=radius-smallR;
				}
				var landCode=map.CollisionSphere(target,targetRadius,transV,out normal,out stepBack,out collisionPoint,ctx.climbPower);
			switch (landCode) {
			case Map.Chip.Block:
				// A big runner breaks a Block when the push-back is purely vertical and not
				// upward. Only rpcPenetration of the push is kept, so it sinks through.
				if (BigSize()>0 && stepBack.y<=0 && stepBack.x==0) {
					map.DestroyLastBlock();
					stepBack*=ctx.rpcPenetration;
					normal  *=ctx.rpcPenetration;
				}
				break;
			case Map.Chip.CubeMetal:
			case Map.Chip.XXExBoxHop:
			case Map.Chip.XXExBox0Coin: case Map.Chip.XXExBox1Banana: case Map.Chip.XXExBox2Berry: case Map.Chip.XXExBox3:
			case Map.Chip.ExBox:
			case Map.Chip.ExBoxHop:
			case Map.Chip.XXExBox4: case Map.Chip.XXExBox5: case Map.Chip.XXExBox6: case Map.Chip.XXExBox7:
			case Map.Chip.ExBox0Coin: case Map.Chip.ExBox1Banana: case Map.Chip.ExBox2Berry:
				// A box is knocked when the runner rises at 0.5 or more and is pushed downward,
				// which means the box was hit from below.
				if (transV.y>=1/2f && stepBack.y<0) {
					GameObject last=map.GetLastBlock();
					if (last) {
						last.GetComponent<Block>().Knock();
					}
				}
				break;
			case Map.Chip.HiddenCube:
				map.CreateLastHiddenCube();
				break;
			}
				// ABE lands by contact-point height. Other runners land on any upward push while
				// falling.
				transP+=(Vector3)normal;
				if (type==Type.ABE) {
					landing|=transV.y<0 && collisionPoint.y>=0.3827f;
				} else {
					landing|=transV.y<0 && stepBack.y>0;
				}
				var before=transV.x;
				transV+=stepBack*(1/2f);
				// Without physicalReflect, horizontal speed can only move toward zero, never
				// reverse or grow. For example, with a speed of 1.5 before, 1.8 becomes 1.5 and
				// -0.2 becomes 0.
				if (!ctx.physicalReflect) {
					if (before>0) {
						transV.x=transV.x.Clamp(0,before);
					} else {
						transV.x=transV.x.Clamp(before,0);
					}
				}

				// WallJump: a sideways-only push while falling at -3.2 or faster sets vertical
				// speed to 1. Holding jump then rejumps, up to wallJumpLimit (2) times until the
				// next landing.
				if (Game.equips[(int)Game.Boost.WallJump] && wallJumpCount<wallJumpLimit && stepBack.x!=0 && stepBack.y==0 && transV.y<=-3.2f) {
					transV.y=1;
					EffectFlash.Create(transP.x+radius,transP.y-radius*(1/2f),16);
					SoundManager.I.SoundPlay(12,6/10f);
					transform.rotation=Quaternion.Euler(0,0,0);
					if (touchJump.Touch()) {
						wallJumpCount++;
						keepingJumpTouch	=true;
						reboundJumpTouch	=false;
						airStepJumpTouch	=false;
						transV.y			=ctx.jumpPower-ctx.liftPower;
						SoundManager.I.SoundPlay(8);
						debugJumpStartY		=transP.y;
					}
				}
			}
		}
		}
		if (landing) {
			sinkJumpCount=0;
			wallJumpCount=0;
		}
	}

	const float	magnetItemR	=96;
	const float	magnetBoostR=48;
	public float magnetRadius;

	/// <summary>
	/// The camera's lower bound is its previous x, so it never scrolls back left. The upper bound
	/// is 128 short of the map width.
	/// </summary>
	public void ProcessCamera() {
		float cameraX=Mathf.Clamp(transP.x+cameraOffsetX,cameraLastX,Map.mapWidthTotal-120-8);
		CameraUtil.SetMainP(new Vector3(cameraX,80,-10));
		cameraLastX=cameraX;
	}

	/// <summary>
	/// In normal worlds the runner cannot go past the camera's left limit plus baseRadius, and
	/// passing mapWidthTotal - 8 loads GoalScene. In user worlds the runner is clamped to 8 units
	/// inside both camera limits.
	/// </summary>
	void ProcessKeepOutX() {
		if (!Game.IsUsersWorld()) {
			if (transP.x<cameraLastX-120+baseRadius) {
				transP.x=cameraLastX-120+baseRadius;
				transV.x=0;
			}
			if (transP.x>Map.mapWidthTotal-8) {
				SceneManager.LoadScene("GoalScene");
				return;
			}
		} else {
			float x=Mathf.Clamp(transP.x,CameraUtil.mainP.x-120+8,CameraUtil.mainP.x+120-8);
			if (transP.x!=x) {
				transP.x=x;
				transV.x=0;
			}
		}
	}

	void ProcessTransform() {
		Vector3 temp;
		temp.x=transP.x;
		temp.y=transP.y-0.5f*scale;
		temp.z=transP.z;
		transform.position=temp;

		// Size moves toward 1 + BigSize by at most 1/64 per frame, so growing from 1 to 2 takes 64
		// frames and radius goes from 7.5 to 15. A negative x scale mirrors the sprite.
		scaleTarget=1+BigSize();
		scale+=Mathf.Clamp(scaleTarget-scale,-0.015625f,0.015625f);
		radius=baseRadius*scale;
		transform.localScale=new Vector3(scale*scaleLR,scale,1);
	}

	/// <summary>
	/// Animation speed is 1.5 times the horizontal speed. Slow auto-run movement uses 3 so the feet
	/// keep moving. Under moveLR the speed never drops below the value ProcessMove set: 3 while a
	/// direction is held, 0 when none is.
	/// </summary>
	void ProcessAnimation() {
		float absX=transV.x.Abs();
		float animeSpeedX=absX*(3/4f)*2;
		if (!ctx.moveLR) {
			if (absX>1/8192f && absX<1) {
				animeSpeedX=3;
			}
		} else {
			animeSpeedX=animeSpeedX.ClampMin(animator.speed);
		}
		animator.speed=animeSpeedX;
		animator.SetBool("landing",landing || landingByOther);
		landingByOther=false;
		// Alpha switches between 1 and 0.25 every 2 frames. It ends at 1, because blinkFrame 0 has
		// bit 2 clear.
		if (blinkFrame>0) {
			--blinkFrame;
			spRender.color=new Color(1,1,1,((blinkFrame & 2)==0 ? 1 : 64/256f));
		}
	}

	/// <summary>
	/// A fall places the runner far below with zero velocity, so StateMiss skips its tumble. A hit
	/// gives it a hop up and to the left instead. Both paths suspend the game and record the
	/// restart x.
	/// </summary>
	public void SetMiss(bool fall=false) {
		if (fall) {
			SoundManager.I.SoundPlay(2);
			transP.y=-1000;
			transV=Vector2.zero;
			transform.position=transP;
			SocialManager.Capture();
		} else {
			SoundManager.I.SoundPlay(9);
			transV.Set(-1,3);
			landing=false;
			animator.SetBool("landing",landing);
		}
		stateMethod=StateMiss;
		step=0;
		GameBehaviour.SetSuspend(true);
		if (!Game.IsUsersWorld()) {
			SoundManager.I.MusicStop();
		}
		Game.UpdateRestartX(transP.x);
	}

	/// <summary>
	/// Each step is one frame. At step 21 a capture is taken, at 60 music plays outside user
	/// worlds, and at 120 user worlds leave the scene. At 240 the remaining lives drop by one, and
	/// 1 remaining becomes 0 and loads GameOverScene.
	/// </summary>
	void StateMiss() {
		step++;
		if (transV.x!=0) {
			transV.y+=-4/25f;
			transP+=(Vector3)transV;
			transform.position=transP;
			transform.Rotate(new Vector3(0,0,4*360f*Time.deltaTime));
			if (step==21) {
				SocialManager.Capture();
			}
		}
		if (step==1*60 && !Game.IsUsersWorld()) {
			SoundManager.I.MusicPlay(2,false,7/10f);
		}
		if (step==2*60 && Game.IsUsersWorld()) {
			if (Game.world==Game.worldEdit) {
				ShareStageScene.LoadScenePanel(ShareStageScene.Panel.Make);
				SoundManager.I.MusicStop();
			}
			if (Game.world==Game.worldUsers) {
				SceneManager.LoadScene("StagePreviewScene");
			}
			return;
		}
		if (step==flickDashRecoveryFrame) {
			Analytics.CustomEvent("Miss2",new Dictionary<string,object>(){{ "world-stage",Map.worlds[Game.world] + "-"+(Game.area+1) }});
			if ((--Game.rest)>0) {
				SceneManager.LoadScene("GameStartScene");
			} else {
				SceneManager.LoadScene("GameOverScene");
			}
			Destroy(PlayScene.This.gameObject);
		}
	}

	/// <summary>
	/// While blinking, hits are ignored and return false. Otherwise a big size is lost first, then
	/// the shield; either one starts 90 blink frames and returns true. With neither, the runner
	/// misses and false is returned.
	/// </summary>
	public bool SetDamage() {
		if (blinkFrame==0) {
			if (BigSize()>0) {
				RemoveBig(0);
				blinkFrame=90;
				SoundManager.I.SoundPlay(15);
				return true;
			}
			if (shield!=null) {
				GameObject.Destroy(shield);
				shield=null;
				blinkFrame=90;
				SoundManager.I.SoundPlay(15);
				return true;
			}
			SetMiss();
		}
		return false;
	}

	int	sinkJumpCount;
	const int sinkJumpLimit=2;
	int wallJumpCount;
	const int wallJumpLimit=2;

	/// <summary>
	/// A dash is cancelled into recovery and its speed is capped at speedMax + 1. The bounce uses
	/// the full jumpPower if jump is held, otherwise 3/4 of it, for example 3.75 instead of 5.
	/// </summary>
	public void SetPop() {
		if (stateMethod==StateDash) {
			flickDashFrame=flickDashRecoveryFrame;
			gauge=Gauge.Create();
			transV.x=transV.x.ClampMax(ctx.speedMax+1);
		}
		stateMethod=StateJump;
		keepingJumpTouch=true;
		reboundJumpTouch=false;
		airStepJumpTouch=false;
		transV.y=ctx.jumpPower;
		if (!touchJump.Touch()) {
			transV.y*=3f/4;
		}
	}

	/// <summary>
	/// The transform is placed directly, leaving transP unchanged. animator.Update(1) advances the
	/// animator one second so the airborne pose shows at once.
	/// </summary>
	public void SetJumpPose(float x,float y) {
		stateMethod=StateFreeze;
		transform.position=new Vector3(x,y,transP.z);
		animator.SetBool("landing",false);
		animator.Update(1);
	}
	void StateFreeze() {
	}

	public void SetTransformP(float x,float y) {
		transP.x=x;
		transP.y=y;
		transform.position=transP;
	}

	public void SetLanding() {
		landingByOther=true;
		animator.SetBool("landing",true);
	}
	public bool IsDead() { return stateMethod==StateMiss; }

	/// <summary>
	/// Equal to baseRadius times scale, updated in ProcessTransform and used for collision and
	/// effect placement.
	/// </summary>
	public float radius {get; private set;}

	float scaleTarget;
	float scale;
	float cameraLastX;

	public List<Item> magnetItems=new List<Item>();
	/// <summary>
	/// magnetRadius is reset each frame and is magnetItemR while any magnet item is held.
	/// </summary>
	void MagnetUpdate() {
		magnetRadius=0;
		if (Magnet()) {
			magnetRadius+=magnetItemR;
		}
	}
	public  bool Magnet() {
		return magnetItems.Count>0;
	}
	public  void AppendMagnet(Item item) { magnetItems.Add(item); }
	public  void RemoveMagnet(Item item) { magnetItems.Remove(item); }

	public List<Item> bigItems=new List<Item>();
	public int BigSize()				{ return bigItems.Count; }
	public  void AppendBig(Item item)	{ bigItems.Add(item); }
	public  void RemoveBig(Item item)	{ bigItems.Remove(item); }
	/// <summary>
	/// Destroys the item's GameObject as well. The index must be valid; SetDamage calls this only
	/// when the list is not empty.
	/// </summary>
	public  void RemoveBig(int index)	{ Destroy(bigItems[index].gameObject); bigItems.RemoveAt(index); }

	/// <summary>
	/// Start height of a held jump, used to log its height once when falling begins. 0 means no log
	/// is pending.
	/// </summary>
	float debugJumpStartY;

	GameObject shield;
}
