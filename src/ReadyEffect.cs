using UnityEngine;

/// <summary>
/// Keeps an effect positioned on a parent object each frame while following is enabled.
/// </summary>
public class ReadyEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	public bool isUpdateFollowParent = true;
	public GameObject objParent;
    public SpriteRenderer spriteRenderer;
	// Update is called once per frame
	void Update () {
		// With no parent assigned, the effect stays where it is.
		if (objParent == null) 
		{
			return;
		}
		if (isUpdateFollowParent) {
			this.transform.position = objParent.transform.position;
		}
	}
}
