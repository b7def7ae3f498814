/*
 * Animates one floating text popup: the text rises, grows and fades, a black shadow follows at a
 * quarter of the text's alpha, and the object destroys itself once fully faded. Setters fill in
 * the text, color and start position; AddPoint and SubPoint also set the Animator flag "big" for
 * values of 10 or more.
 */
using UnityEngine;

public class FX_Popup : MonoBehaviour {
	
	private tk2dTextMesh _textMesh;
    private tk2dTextMesh _textMeshShadow;

    private float _sin = 0.0f;
    public float _speed = 1.4f;
    private float _life = 2.0f;
    private float _delayAlpha = 0.1f;
    private float _totalLife = 2.0f;

    void Awake()
    {
        // Expects the text mesh as child 0 and its shadow as child 0 of that text.
        _textMesh = transform.GetChild(0).GetComponent<tk2dTextMesh>();
        _textMeshShadow = _textMesh.transform.GetChild(0).GetComponent<tk2dTextMesh>();

        _totalLife = _life;
    }

	// Use this for initialization
	void Start () {
	}

	public int AddPoint {
		set {
            string textToSet = "+"+value.ToString();
			_textMesh.text = textToSet;
			_textMeshShadow.text = textToSet;

			if(value >= 10) {
                _textMesh.GetComponent<Animator>().SetBool("big", true);
			}
		}
	}

    public int SubPoint {
        set {
            string textToSet = "-" + value.ToString();
            _textMesh.text = textToSet;
            _textMeshShadow.text = textToSet;

            if(value >= 10) {
                _textMesh.GetComponent<Animator>().SetBool("big", true);
            }
        }
    }

    public string Text {
        set {
            _textMesh.text = value;
            _textMeshShadow.text = value;
        }
    }

    public Color TextColor {
        set {
            // Looks the text mesh up again, so this setter does not depend on Awake having cached
            // it. Only the main text takes the color.
            _textMesh = transform.GetChild(0).GetComponent<tk2dTextMesh>();
            _textMesh.color = value;
        }
    }

    public Vector3 Position {
        set {
            _textMesh.transform.localPosition = value;
            _sin = Random.Range( -1.0f, 1.0f );
        }
    }
	
	// Update is called once per frame
	void Update () {
		if(_textMesh == null) return;

        //attendiamo un attimo a togliere l'alpha in modo da far piu figo l'effetto
        _delayAlpha -= Time.deltaTime;
        // Fading waits 0.1 s, then life drops by _speed per second: with life 2 and speed 1.4 the
        // popup lasts about 0.1 + 2/1.4 ≈ 1.5 s.
        if(_delayAlpha < 0.0f)
        {
            _life -= Time.deltaTime * _speed;
            if(_life < 0.0f) {
                _life = 0.0f;
                DestroyObject(this.gameObject);
                return;
            }
        }

        if(_textMesh) {
            float alpha = ( _life / _totalLife );

            Color tc = _textMesh.color;
            tc.a = alpha;
            _textMesh.color = tc;

            _textMeshShadow.color = new Color( 0.0f, 0.0f, 0.0f, alpha * 0.25f );

            Vector3 lp = _textMesh.transform.localPosition;
            Vector3 ls = _textMesh.transform.localScale;

            // Scale grows by 0.25 per second, and the text rises _speed units per second in local
            // space.
            ls.x += Time.deltaTime * 0.25f;
            ls.y += Time.deltaTime * 0.25f;
            ls.z += Time.deltaTime * 0.25f;
            _textMesh.transform.localScale = ls;

            lp.y += Time.deltaTime * (float)_speed;
            _sin += Time.deltaTime * 5.0f;

            _textMesh.transform.localPosition = lp;
        }
	}
}
