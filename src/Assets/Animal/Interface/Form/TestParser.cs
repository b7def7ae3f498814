/*
 * Parses six decimal strings, with point and comma separators, using NumberStyles.Any and a null
 * provider. The current culture therefore decides which separator is the decimal one, and the
 * results are discarded.
 */
using UnityEngine;
using System.Globalization ;

public class TestParser : MonoBehaviour {

	// Use this for initialization
	void Start () {

		float p0 = float.Parse("1.2345", NumberStyles.Any, null);
		float p1 = float.Parse("1,2345", NumberStyles.Any, null);
		float p2 = float.Parse("1234.2345", NumberStyles.Any, null);
		float p3 = float.Parse("1234,23456", NumberStyles.Any, null);
		float p4 = float.Parse("123456789.123456789", NumberStyles.Any, null);
		float p5 = float.Parse("123456789,123456789", NumberStyles.Any, null);

	}
	
	// Update is called once per frame
	void Update () {
	}
}
