/*
 * Plays a card's attack as a number of short bobs of its "skin" child, using a coroutine state
 * machine that moves the skin a small distance toward y = 0 and back for each bob. Attack sets the
 * bob count and starts the coroutine. Callers are notified through three delegates: open fires
 * once before the first bob, done fires at each bob's peak, and end fires once after the last bob.
 * InAction is true while the coroutine runs, and IsDone turns true when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ANIMAL_CardAnimations : MonoBehaviour {

	private enum State : int{

		kAnimationIdle,
		kAnimationAttack,
		kAnimationAttackOn,
		kAnimationAttackOff,
		kAnimationDone,
	}

	public delegate void DelegateAttakDone();
	public delegate void DelegateAttakEnd();
	public delegate void DelegateAttakOpen();

	public DelegateAttakDone OnAttackDone;
	public DelegateAttakOpen OnAttackOpen;
	public DelegateAttakEnd OnAttackEnd;

	private GameObject _skin;
    private State _state = State.kAnimationIdle;
    private bool _inAction = false;
    public bool InAction
    {
        get
        {
            return _inAction;
        }
    }
    private int _attackSeq = 5;

	private IEnumerator __attack(){
        if(_skin == null)
        {
            _skin = transform.FindChild("skin").gameObject;
        }

		// The loop runs until count is used up and the last bob has returned to the Attack state;
		// with nSeq 0 no bob plays, and open and end fire back to back.
		int count = _attackSeq;
		Vector3 pos1 = _skin.transform.position;
		Vector3 pos2 = pos1;

        _state = State.kAnimationAttack;
        _inAction = true;
		
		// Cards below zero move up and cards above move down, so each card bobs toward the centre
		// line.
		if( transform.position.y < 0 ){
			pos2.y += 0.1f;
		}else{
			pos2.y -= 0.1f;
		}
		
		// At speed 10, life goes from 0 to 1 in about 0.1 seconds, so each bob takes roughly 0.2
		// seconds.
		float speed = 10.0f;
		float life = 0f;
		
		if( OnAttackOpen != null ){
			OnAttackOpen();
		}
		
		//	---------------------------
		//	open card
		while( count > 0 || _state != State.kAnimationAttack ){
			
			switch( _state ){
				
			case State.kAnimationAttack:
				
				count--;
				_state = State.kAnimationAttackOn;
				break;
				
			case State.kAnimationAttackOn:
				
				life += speed * Time.deltaTime;
				
				if( life > 1.0f ){
					
					life = 1.0f;
					_state = State.kAnimationAttackOff;

					if( OnAttackDone != null ){

						OnAttackDone();
					}
				}else{
					
					Vector3 pos = Vector3.Lerp(pos1, pos2, life);
					_skin.transform.position = pos;
				}
				break;
				
				
			case State.kAnimationAttackOff:
				
				life -= speed * Time.deltaTime;
				
				if( life < 0.0f ){
					
					life = 0.0f;
					_state = State.kAnimationAttack;
					
				}else{
					
					Vector3 pos = Vector3.Lerp(pos1, pos2, life);
					_skin.transform.position = pos;
				}
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		if( OnAttackEnd != null ){

			OnAttackEnd();
		}

        _state = State.kAnimationDone;
        _inAction = false;
	}

	public void Attack(int nSeq){

		_attackSeq = nSeq;
		StartCoroutine(__attack());
	}

	public bool IsDone{

		get{ return _state == State.kAnimationDone ; }
	}

	void OnEnable(){

		_skin = transform.FindChild("skin").gameObject;
	}
	
	// Use this for initialization
	void Start () {
        
	}

}
