/*
 * Drives one projectile fired from a LevelRotatedGun. go places it at the gun, gives it a fixed
 * velocity toward the gun's fireballPoint and subscribes to its trigger collider. The trigger
 * handler reacts to what it touches, such as objects named bob, wilson or ground, block guns,
 * buttons, bumblebees, frogs, skeletons and any solid collider, and ends the flight only by
 * raising the crashed flag. Update turns that flag into a single CrashExplosion, which stops the
 * ball, plays burn_away and destroys the object when that animation ends. Leaving a fixed world
 * rectangle destroys the ball at once. go must run before any contact, because it is where trigger
 * and graphix are set.
 */
using UnityEngine;

public class LevelGunFireBall : LevelObject {
	/// <summary>
	/// Scales the direction from makeCorrection, whose absolute components sum to 1, so the launch
	/// speed runs from about 10.6 on a diagonal to 15 along an axis.
	/// </summary>
	private float speed = 15f;

	private Vector3 targetPoint;
	private ColliderExtension trigger;
	private GameObject particleEffect;
	private SkeletonAnimation graphix;
	/// <summary>
	/// Raised by crash inside the collision callback and cleared in Update, so several hits
	/// reported before the next frame still produce one CrashExplosion.
	/// </summary>
	private bool crashed;

	public LevelGunFireBall() : base() {}

	public void go(LevelRotatedGun gun, bool deepdown = false){
		// Transform
		transform.parent = gun.transform.parent;
		// The target is read in world space before the ball is moved, and makeCorrection compares
		// it with the ball's world position.
		targetPoint = gun.fireballPoint.transform.position;
		this.transform.localPosition = gun.transform.localPosition;
		if(deepdown){
			// deepdown keeps the gun's x and y but puts the ball one unit further along z.
			transform.localPosition = new Vector3(gun.transform.localPosition.x, gun.transform.localPosition.y, gun.transform.localPosition.z + 1);
		}

		// Init Callbacks
		trigger = transform.Find("colliders").Find("trigger").GetComponent<ColliderExtension>();
		trigger.onColliderEnter_evnt += onTriggerEnter;

		graphix = transform.Find("graphics").GetComponent<SkeletonAnimation>();

		// Force through angle
		GetComponent<Rigidbody2D>().velocity = makeCorrection() * speed;

		// invoke ParticleSystem
		Invoke("turnOnParticleEffect", 0.1f);
	}


	/// <summary>
	/// Invoked by name 0.1 s after go; it shows the ground-fire child and moves the ball 4 units
	/// toward negative z.
	/// </summary>
	private void turnOnParticleEffect(){
		transform.Find("fire_on_the_ground").gameObject.SetActive(true);
		transform.localPosition += new Vector3(0, 0, -4);
	}


	/// <summary>
	/// Example: ball at (0,0), target at (3,-1) gives x=3, y=1, so result.x=0.75 and result.y=0.25,
	/// then signs make it (0.75,-0.25). The direction matches the offset, but the length is not 1.
	/// </summary>
	private Vector2 makeCorrection(){
		Vector2 result = Vector2.zero;

		float y = Mathf.Abs(transform.position.y - targetPoint.y);
		float x = Mathf.Abs(transform.position.x - targetPoint.x);

		result.x = x / (x + y);
		result.y = 1 - result.x;
		result.x = transform.position.x > targetPoint.x ? -result.x : result.x;
		result.y = transform.position.y > targetPoint.y ? -result.y : result.y;
		return result;
	}


	// Обработчик попадания в сенсор
	private void onTriggerEnter(Collider2D collider_in){
		// A hit on the sensor child of bob counts only while that BobController is not already
		// failed.
		if(collider_in.name == "sensor" && collider_in.transform.parent.name == "bob"){
			if(collider_in.transform.parent.GetComponent<BobController>().isFailed == false){
				collider_in.transform.parent.GetComponent<BobController>().fire();
				crash();
			}
		}
			
		// The main and idle colliders sit one level deeper, under a child of bob.
		if(collider_in.name == "main" || collider_in.name == "idle"){
			if(collider_in.transform.parent.parent.name == "bob"){
				if(collider_in.transform.parent.parent.GetComponent<BobController>().isFailed == false){
					collider_in.transform.parent.parent.GetComponent<BobController>().fire();
					crash();
				}
			}
		}

		// These are separate checks, not else-if, so one collider can match several. Wilson is
		// pushed right with force 60, and the ball crashes only if a later check also matches.
		if(collider_in.transform.parent.parent.name == "wilson"){
			collider_in.transform.parent.parent.GetComponent<Rigidbody2D>().AddForce(Vector2.right * 60);	
		}

		if(collider_in.transform.parent.parent.name == "ground")
			crash();

		if(collider_in.transform.parent.parent.GetComponent<LevelBlockGun>() != null){
			collider_in.transform.parent.parent.GetComponent<LevelBlockGun>().crash();
			crash();
		}

		if(collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>() != null){
			collider_in.transform.parent.parent.GetComponent<LevelPhysicsButton>().buttonPressed(true);
			crash();
		}
			
		if (collider_in.transform.parent.parent.GetComponent<LevelBumblebee> () != null) {
			collider_in.transform.parent.parent.GetComponent<LevelBumblebee> ().fire ();
			crash ();
		}

		if (collider_in.transform.parent.GetComponent<LevelFrog> () != null) {
			collider_in.transform.parent.GetComponent<LevelFrog> ().fire ();
			crash ();
		}

		if (collider_in.transform.parent.GetComponent<LevelSkeleton> () != null) {
			collider_in.transform.parent.GetComponent<LevelSkeleton> ().fire ();
			crash ();
		}

		// Any non-trigger collider ends the flight. Repeated crash calls only set the same flag
		// again.
		if(collider_in.isTrigger == false){
			crash();
		}
	}


	// Обработчик попадания в препядствия
	private void crash(){
		// Only flags the hit. The explosion itself runs in Update.
		crashed = true;
	}


	// Взрыв от препядствия
	private void CrashExplosion(){

		// Уничтожаем эффект огня
		transform.Find("fire_on_the_ground").GetComponent<ParticleSystem>().Stop();

		// Удаляем слушателя столкновений препядствий
		trigger.onColliderEnter_evnt -= onTriggerEnter;

		// Останавливаем его
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;

		// Проигрываем звук взрыва
		PlaySound("Bullet_Explosion");

		// Not looped, so the End handler below fires when the explosion finishes.
		setState("burn_away", false);

		// задержка на анимацию взрыв
		graphix.state.End += onCrashed;
	}

	// Ожидаем конца анимации взрыв
	private void onCrashed(Spine.AnimationState state, int trackIndex){
		// Unsubscribed before Destroy so the handler is not left on the animation state.
		graphix.state.End -= onCrashed;
		Destroy(gameObject);
	}

	// Проверка скрытния за экран
	private void Update()
	{
		// Взрыв в препядствии
		if(crashed == true){
			CrashExplosion();
			crashed = false;
		}

		// Фаер болл улетел за пределы игровой вьюхи
		if(transform.position.x < -2 || transform.position.x > 13 || transform.position.y < -2 || transform.position.y > 10){
			Destroy(gameObject);
			return;
		}
	}

	// Установка состояния анимации
	public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
	{
		// The current animation is not restarted unless isHard is true.
		if(graphix.AnimationName == name_in && isHard == false)
			return;

		graphix.gameObject.SetActive(false);

		// flipX is read before Reset and written back after, so the facing survives the restart.
		bool flip = graphix.skeleton.flipX;
		graphix.loop = isLoop_in;
		graphix.AnimationName = name_in;
		graphix.Reset();
		graphix.skeleton.flipX = flip;

		graphix.gameObject.SetActive(true);
	}
}
