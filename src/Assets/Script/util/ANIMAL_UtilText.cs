/*
 * Chooses this text mesh's font from the device language at Start. The first _languages entry
 * whose language equals Application.systemLanguage supplies the font; with no match, the mesh
 * keeps its current font.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(tk2dTextMesh))]
public class ANIMAL_UtilText : MonoBehaviour {

    [System.Serializable]
    public class FontDataByLanguage
    {
        public tk2dFont _data;
        public SystemLanguage _language;
    }

    [Tooltip("Settiamo un font a seconda del tipo di lingua")]
    [Header("Languages Data")]
    public List<FontDataByLanguage> _languages;

	// Use this for initialization
	void Start () {
        SystemLanguage language = Application.systemLanguage;

        foreach(FontDataByLanguage ld in _languages)
        {
            if(language == ld._language)
            {
                this.gameObject.GetComponent<tk2dTextMesh>().font = ld._data.data;
                break;
            }
        }        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
