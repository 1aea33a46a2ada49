using UnityEngine;

// Détecte l'objet qui a la layer BallShadowReceiver en dessous de l'objet possédant segment
// Dessine un disque en dessous.

public class OmbreAuSol : MonoBehaviour {
	public GameObject shadowObject;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (shadowObject == null) return;

		Ray ray = new Ray(transform.position + new Vector3(0, 10, 0), Vector3.down);
		
		// Raycast pour connaitre les objets dessous
		RaycastHit hit;
		int layerMask = LayerMask.GetMask("BallShadowReceiver");
		if (Physics.Raycast(ray, out hit, 100.0f, layerMask))
		{
			// Objet encore au sol
			shadowObject.transform.position = hit.point + new Vector3(0, 0.01f, 0);
			shadowObject.transform.eulerAngles = new Vector3(90, 0, 0);
		}
	}
}
