/*
 * Gives one card interface over whichever card component the GameObject carries:
 * ANIMAL_CardBlackEntity, ANIMAL_CardSpecialEntity or ANIMAL_CardEntity. Start, or Create if it is
 * called first, looks the components up and runs one OnStart, and Update then forwards one
 * OnUpdate each frame. Most members forward to the first component present in the order black,
 * special, plain, and return a fixed default when none is present. Sizing, result, feeding and hit
 * calls do nothing for black or special cards, and OriginalPriority and OriginalScale read only
 * the plain card.
 */
using UnityEngine;

public class ANIMAL_CardWrapperEntity : MonoBehaviour {

	/// <summary>
	/// Unity's bool conversion on these fields is false both for null and for destroyed components;
	/// every member relies on it to choose a target.
	/// </summary>
	private ANIMAL_CardSpecialEntity 	_cardSpecialEntity;
	private ANIMAL_CardEntity			_cardEntity;
	private ANIMAL_CardBlackEntity		_cardBlackEntity;

	public int Power {
		get {
			// Black is checked before special and plain, so an object carrying more than one of
			// these components reports the black card's value; with none, the result is 0.
			if(_cardBlackEntity)
				return _cardBlackEntity.Power;
			if(_cardSpecialEntity)
				return _cardSpecialEntity.Power;
			if(_cardEntity)
				return _cardEntity.Power;
			return 0;
		}
	}

	public int Attack {
		get {
			if(_cardBlackEntity)
				return _cardBlackEntity.Attack;
			if(_cardSpecialEntity)
				return _cardSpecialEntity.Attack;
			if(_cardEntity)
				return _cardEntity.Attack;
			return 0;
		}
		set {
			// The else-if chain writes to only one component, in the same order the getter reads.
			if(_cardBlackEntity) {
				_cardBlackEntity.Attack = value;
			}
			else if(_cardSpecialEntity) {
				_cardSpecialEntity.Attack = value;
			}
			else if(_cardEntity)
				_cardEntity.Attack = value;
		}
	}

	public int Defence {
		get {
			if(_cardBlackEntity)
				return _cardBlackEntity.Defence;
			if(_cardSpecialEntity)
				return _cardSpecialEntity.Defence;
			if(_cardEntity)
				return _cardEntity.Defence;
			return 0;
		}
		set {
			if(_cardBlackEntity) {
				_cardBlackEntity.Defence = value;
			}
			else if(_cardSpecialEntity) {
				_cardSpecialEntity.Defence = value;
			}
			else if(_cardEntity)
				_cardEntity.Defence = value;			
		}
	}

	public bool IsAction {
		get {
			// Checks special first, then black, then plain, unlike Power and Attack; the order
			// matters only when several components are present.
			if(_cardSpecialEntity) {
				return _cardSpecialEntity.IsAction;
			}

			if(_cardBlackEntity) {
				return _cardBlackEntity.IsAction;
			}

			if(_cardEntity) {
				return _cardEntity.IsAction;
			}
			return false;
		}
	}

	/// <summary>
	/// Only a plain card hitting another plain card has any effect: if this card is special or
	/// black, or the other wrapper has no plain component cached, nothing happens. A null card
	/// throws only when this card is plain, because the earlier returns skip the access.
	/// </summary>
	public void Hit (ANIMAL_CardWrapperEntity card) {

		if(_cardSpecialEntity) {
			return;
		}

		if(_cardBlackEntity) {
			return;
		}
	
		if(_cardEntity && card._cardEntity) {
			_cardEntity.Hit (card._cardEntity);
		}
	}

	public ANIMAL_CardEntity.Result result {
		get {

			// Black cards, special cards and an empty wrapper all report kKnow; only a plain card
			// supplies its own result.
			if(_cardBlackEntity) {
				return ANIMAL_CardEntity.Result.kKnow;
			}

			if(_cardSpecialEntity) {
				return ANIMAL_CardEntity.Result.kKnow;
			}

			if(_cardEntity) {
				return _cardEntity.result;
			}

			return ANIMAL_CardEntity.Result.kKnow;
		}
	}

	/// <summary>
	/// Reads and writes only the plain component, even when a black or special component is also
	/// present; without a plain component the getter gives 0 and the setter does nothing.
	/// </summary>
	public int OriginalPriority {
		get {
			if(_cardEntity) {
				return _cardEntity.OriginalPriority;
			}
			return 0;
		}
		set {
			if(_cardEntity) {
				_cardEntity.OriginalPriority = value;
			}
		}
	}

	public Vector3 OriginalScale {
		get {
			if(_cardEntity) {
				return _cardEntity.OriginalScale;
			}
			// Unit scale is the fallback when no plain component exists.
			return new Vector3(1,1,1);
		}
		set {
			if(_cardEntity) {
				_cardEntity.OriginalScale = value;
			}
		}
	}

	public void SetPriority (int priority) {

		if(_cardBlackEntity) {
			_cardBlackEntity.SetPriority(priority);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.SetPriority(priority);
			return;
		}

		if(_cardEntity) {
			_cardEntity.SetPriority(priority);
		}
	}

	public void SetAnimal (ANIMAL_CardProperties properties) {
		if(_cardBlackEntity) {
			_cardBlackEntity.SetAnimal(properties,false);
			return;
		}
		
		if(_cardSpecialEntity) {
			_cardSpecialEntity.SetAnimal(properties,false);
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.SetAnimal(properties,false);
		}
	}

	public void SetBackground (ANIMAL_CardProperties properties) {
		if(_cardBlackEntity) {
			_cardBlackEntity.SetBackground(properties);
			return;
		}
		
		if(_cardSpecialEntity) {
			_cardSpecialEntity.SetBackground(properties);
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.SetBackground(properties);
		}
	}

	public void Create(ANIMAL_CardProperties properties) {

		// Create can run before Start. When neither special nor plain is cached, it resolves the
		// components itself, and here black gets OnStart ahead of plain, the reverse of Start's
		// order.
		if( _cardSpecialEntity == null && _cardEntity == null ) {
			_cardSpecialEntity = GetComponent<ANIMAL_CardSpecialEntity>();
			_cardEntity = GetComponent<ANIMAL_CardEntity>();
			_cardBlackEntity = GetComponent<ANIMAL_CardBlackEntity>();
			if(_cardSpecialEntity) {
				_cardSpecialEntity.OnStart();
			}
			else if(_cardBlackEntity) {
				_cardBlackEntity.OnStart();
			}
			else if(_cardEntity) {
				_cardEntity.OnStart();
			}
		}

		if(_cardBlackEntity) {
			_cardBlackEntity.Create(properties, true);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.Create(properties, true);
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.Create(properties, true);
		}
	}

	public void BeginAction(Vector3 start, Vector3 end) {
	
		if(_cardBlackEntity) {
			_cardBlackEntity.BeginAction(start,end);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.BeginAction(start,end);
			return;
		}

		if(_cardEntity) {
			_cardEntity.BeginAction(start,end);
		}
	}

	public void EndAction() {

		if(_cardBlackEntity) {
			_cardBlackEntity.EndAction();
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.EndAction();
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.EndAction();
		}
	}

	public int GetPriority() {

		if(_cardBlackEntity) {
			return _cardBlackEntity.GetPriority();
		}

		if(_cardSpecialEntity) {
			return _cardSpecialEntity.GetPriority();
		}

		if(_cardEntity) {
			return _cardEntity.GetPriority();
		}
		// With no card component the priority is 1, not 0 as the stat getters return.
		return 1;
	}

	public void TurnToCover(Quaternion toMult) {

		if(_cardBlackEntity) {
			_cardBlackEntity.TurnToCover(toMult);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.TurnToCover(toMult);
			return;
		}

		if(_cardEntity) {
			_cardEntity.TurnToCover(toMult);
		}
	}

	public void TurnToAnimal(Quaternion toMult) {
		
		if(_cardBlackEntity) {
			_cardBlackEntity.TurnToAnimal(toMult);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.TurnToAnimal(toMult);
			return;
		}

		if(_cardEntity) {
			_cardEntity.TurnToAnimal(toMult);
		}
	}

	public void Turn(Quaternion toMult) {
		
		if(_cardBlackEntity) {
			_cardBlackEntity.Turn(toMult);
			return;
		}

		if(_cardSpecialEntity) {
			_cardSpecialEntity.Turn(toMult);
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.Turn(toMult);
		}
	}

	/// <summary>
	/// This method and the result methods below forward only to a plain card; black and special
	/// cards return early.
	/// </summary>
	public void ToReducedSize() {
	
		if(_cardBlackEntity) {
			return;
		}

		if(_cardSpecialEntity) {
			return;
		}

		if(_cardEntity) {
			_cardEntity.ToReducedSize();
		}
	}

	public void ToNormalSize() {

		if(_cardBlackEntity) {
			return;
		}

		if(_cardSpecialEntity) {
			return;
		}

		if(_cardEntity) {
			_cardEntity.ToNormalSize();
		}
	}

	public void ResultSuccessed() {
		if(_cardBlackEntity) {
			return;
		}
		
		if(_cardSpecialEntity) {
			return;
		}

		if(_cardEntity) {
			_cardEntity.ResultSuccessed();
		}
	}

	public void ResultFailed() {
		if(_cardBlackEntity) {
			return;
		}
		
		if(_cardSpecialEntity) {
			return;
		}

		if(_cardEntity) {
			_cardEntity.ResultFailed();
		}
	}

	public void ResultEqual() {
		if(_cardBlackEntity) {
			return;
		}
		
		if(_cardSpecialEntity) {
			return;
		}

		if(_cardEntity) {
			_cardEntity.ResultEqual();
		}
	}

	public void SetPosition (Vector3 position) {

		if(_cardBlackEntity) {
			_cardBlackEntity.SetPosition (position);
			return;
		}
		
		if(_cardSpecialEntity) {
			_cardSpecialEntity.SetPosition (position); 
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.SetPosition (position);
		}
	}
	public void SetRotation (Quaternion quaternion) {

		if(_cardBlackEntity) {
			_cardBlackEntity.SetRotation (quaternion);
			return;
		}
		
		if(_cardSpecialEntity) {
			_cardSpecialEntity.SetRotation (quaternion); 
			return;
		}
		
		if(_cardEntity) {
			_cardEntity.SetRotation (quaternion);
		}
	}

	public void DisableFeeding() {

		if(_cardSpecialEntity) {
			return;
		}

		if(_cardBlackEntity) {
			return;
		}
	
		if(_cardEntity) {
		
			_cardEntity.DisableFeeding ();
			return;
		}
	}

	public void Show() {
		
		if(_cardSpecialEntity) {
			_cardSpecialEntity.Show ();
			return;
		}
		
		if(_cardBlackEntity) {
			_cardBlackEntity.Show ();
			return;
		}
		
		if(_cardEntity) {		
			_cardEntity.Show ();
		}
	}

	// Use this for initialization
	void Start () {
		// Start resolves the components again even if Create already did, then picks one OnStart
		// in the order special, plain, black.
		_cardSpecialEntity = GetComponent<ANIMAL_CardSpecialEntity>();
		_cardEntity = GetComponent<ANIMAL_CardEntity>();
		_cardBlackEntity = GetComponent<ANIMAL_CardBlackEntity>();
		if(_cardSpecialEntity) {
			_cardSpecialEntity.OnStart();
		}
		else if(_cardEntity) {
			_cardEntity.OnStart();
		}
		else if(_cardBlackEntity) {
			_cardBlackEntity.OnStart();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Only one component gets OnUpdate each frame, chosen in Start's order, so an object with
		// several card components updates only the first one found.
		if(_cardSpecialEntity) {
			_cardSpecialEntity.OnUpdate();
		}
		else if(_cardEntity) {
			_cardEntity.OnUpdate();
		}
		else if(_cardBlackEntity) {
			_cardBlackEntity.OnUpdate();
		}
	}
}
