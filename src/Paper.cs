/*
 * Reports a paper object's physics events through two callbacks that callers assign. Entering the
 * trigger named "CorbeilleColliderFond" calls cbOnSucess, the first collision calls
 * cbOnFirstCollision, and hard impacts play its AudioSource.
 */
using UnityEngine;

public class Paper : MonoBehaviour
{
    public System.Action<GameObject> cbOnFirstCollision = null;
    public System.Action<GameObject> cbOnSucess = null;

    int collisionCount            = 0;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider collider)
    {
        Debug.Log("OnTriggerEnter: "+collider.gameObject.name);
        // Runs on every entry into that trigger, so cbOnSucess can be called more than once.
        if (collider.gameObject.name == "CorbeilleColliderFond" && cbOnSucess != null)
        {
            cbOnSucess(gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > 0.6f)
        {
            // Son de la boule s'il vient d'être lancé
            GetComponent<AudioSource>().Play();
            
        }


        // collisionCount is never reset, so this fires only for the object's first collision.
        if (collisionCount == 0 && cbOnFirstCollision != null)
        {
            cbOnFirstCollision(gameObject);
        }

        collisionCount += 1;

    }
}
