/*
 * Shows one scrolling notice at a time. Setting Text clones the _text and _textNews meshes under
 * their templates and slides this object to its local origin. Update then moves both clones left
 * in world space at _speed units per second. When the text clone has gone a full text width past
 * the left edge, both clones are destroyed and the object slides down to y = -0.5. IsShowed is
 * true from the set until that scroll-out.
 */
using UnityEngine;
using System.Collections;

public class ANIMAL_Notice : MonoBehaviour {
    
    private bool _isShowed;
    private GameObject _textCloned;
    private GameObject _textNewsCloned;

    public tk2dTextMesh _text;
    public tk2dTextMesh _textNews;
    public tk2dCamera _camera;
    public GameObject _skin;

    public float _speed = 2.0f;

    public bool IsShowed
    {
        get { return _isShowed; }
    }

    public string Text
    {
        set
        {

            // A new notice is ignored while the previous clones exist. The fields are never
            // cleared, but destroyed clones compare equal to null through Unity's overloaded
            // check, and that is what lets the setter accept text again.
            if(_textCloned != null)
                return;

            if(_textNewsCloned != null)
                return;


            _textCloned = Instantiate(_text.gameObject) as GameObject;
            // maxChars is sized to the string's length and committed before the text is assigned,
            // so the whole message fits.
            _textCloned.GetComponent<tk2dTextMesh>().maxChars = value.Length;
            _textCloned.GetComponent<tk2dTextMesh>().Commit();
            _textCloned.GetComponent<tk2dTextMesh>().text = value;
            _textCloned.transform.parent = _text.transform;
            _textCloned.transform.localPosition = new Vector3(0, 0, 0);

            _textNewsCloned = Instantiate(_textNews.gameObject) as GameObject;
            _textNewsCloned.GetComponent<tk2dTextMesh>().text = Util_Texts.getText(20011);
            _textNewsCloned.transform.parent = _textNews.transform;
            _textNewsCloned.transform.localPosition = new Vector3(0, 0, 0);

            _isShowed = true;

            StartCoroutine(__show());

        }
    }

	// Use this for initialization
	void Start () {
	
	}

    private IEnumerator __show()
    {
        float step = 0;

        Vector3 pt1 = gameObject.transform.localPosition;
        Vector3 pt2 = new Vector3(0, 0, 0);

        bool exit = false;
        while (!exit)
        {
            // Step grows by 3 per second, so a slide takes about a third of a second. At 60 fps it
            // adds about 0.05 per frame and passes 1 after about 21 frames. Lerp clamps values
            // above 1, so the last frame lands exactly on the target.
            step += 3.0f * Time.deltaTime;

            if (step > 1)
                exit = true;

            transform.localPosition = Vector3.Lerp(pt1, pt2, step);

            yield return new WaitForEndOfFrame();
        }

        yield return null;

    }

    private IEnumerator __hide()
    {
        float step = 0;

        Vector3 pt1 = gameObject.transform.localPosition;
        Vector3 pt2 = new Vector3(0, -0.5f, 0);

        bool exit = false;
        while (!exit)
        {
            step += 3.0f * Time.deltaTime;

            if (step > 1)
                exit = true;

            transform.localPosition = Vector3.Lerp(pt1, pt2, step);

            yield return new WaitForEndOfFrame();
        }

        yield return null;

    }


	// Update is called once per frame
	void Update () {
	

        if(_textCloned != null)
        {
            Vector3 pt = _textCloned.transform.position;
            pt.x -= Time.deltaTime * _speed;

            _textCloned.transform.position = pt;

            Bounds bounds = _textCloned.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(_textCloned.GetComponent<tk2dTextMesh>().text);
            // The clone is removed once x drops below minus the camera extents' width minus the
            // text width. For example, with width 2 and text width 5, it is removed below x = -7.
            if (pt.x < -_camera.ScreenExtents.width - bounds.size.x)
            {
                // Destroy takes effect at the end of the frame, so the news block below still runs
                // once more in this frame.
                Destroy(_textCloned);
                Destroy(_textNewsCloned);

                _isShowed = false;

                StartCoroutine(__hide());
                
            }

            if(_textNewsCloned != null)
            {
                pt = _textNewsCloned.transform.position;
                pt.x -= Time.deltaTime * _speed;

                _textNewsCloned.transform.position = pt;

                bounds = _textNewsCloned.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(_textNewsCloned.GetComponent<tk2dTextMesh>().text);
            } 


        }
	}
}
