/*
 * Moves a bullet at a constant velocity set once at start, and removes it when it touches a
 * trigger tagged Finish. Enemy reads and lowers pierce on each hit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.WSA;

public class BulletMove : MonoBehaviour
{
    public Vector2 direction;
    public float bulletSpeed;
    public float pierce;
    // Start is called before the first frame update
    void Start()
    {
        // Start runs after Player.ShootBullet has set a normalised direction and bulletSpeed on
        // the new instance, so the speed equals bulletSpeed.
        GetComponent<Rigidbody2D>().linearVelocity = direction * bulletSpeed;
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Finish") 
            Destroy(gameObject);
    }

}
