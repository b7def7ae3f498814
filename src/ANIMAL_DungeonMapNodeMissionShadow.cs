/*
 * Shrinks a shadow as _reference rises: the scale is 1 − |local y| / 0.1, clamped. For example, y
 * = 0.05 gives 0.5, and y ≥ 0.1 gives 0.
 */
using UnityEngine;

public class ANIMAL_DungeonMapNodeMissionShadow : MonoBehaviour 
{
    public GameObject _reference;

    tk2dSprite _sprite;

    void OnEnable()
    {
        _sprite = GetComponent<tk2dSprite>();
    }
	void Start () 
	{
	}
	
	void Update () 
	{
        float _vy = Mathf.Abs(_reference.transform.localPosition.y);
        float _rate = _vy / 0.1f;
        if (_rate > 1.0f)
        {
            _rate = 1.0f;
        }

        float _v = 1.0f - _rate;
        _sprite.transform.localScale = new Vector3(_v, _v, 1.0f);
	}
    
}
