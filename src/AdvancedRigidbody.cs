/*
 * Turns this body's collisions into impact feedback. Awake caches the Rigidbody, Collider and
 * VehicleSkin and applies the angular velocity cap and the optional initial sleep.
 * OnCollisionEnter takes the relative speed as the impact and finds the first CollisionFeedback
 * band that contains it. At a contact point it then plays a random clip and spawns a random effect
 * tinted with the skin's color.
 */
using UnityEngine;

public class AdvancedRigidbody : MonoBehaviour {

    [System.Serializable]
    public class CollisionFeedback {
        public string Name;
        public float maxImpact = 5;

        [Header("Impact range")]
        public float minImpact = 0;

        [Header("Audio")]
        public AudioClip[] sounds;
        public float volume = 1;
        [Range(0, 3)]
        public float randomPitch = 0;

        [Header("Effects")]
        public GameEffect[] effects;
    }

    internal Rigidbody body;
    internal Collider coll;
    internal VehicleSkin skin;

    public bool sleeping = false;
    public float maxAngularVelocity = 60;

    public bool reactToPawnsLanding = false;

    public CollisionFeedback[] collisionSets;

    void Awake() {
        body = GetComponent<Rigidbody>();
        coll = GetComponent<Collider>();
        skin = GetComponent<VehicleSkin>();

        if(body) {
            body.maxAngularVelocity = maxAngularVelocity;
            if(sleeping)
                body.Sleep();
        }
    }

    void OnCollisionEnter(Collision collision) {
        if(!body)
            return;

        bool collided = false;
        // collided ends both loops after the first match, so a collision gives at most one sound
        // and one effect.
        foreach(ContactPoint contact in collision.contacts) {
            if(collided)
                break;
            foreach(CollisionFeedback cf in collisionSets) {
                float impact = collision.relativeVelocity.magnitude;
                if(impact > cf.minImpact && impact < cf.maxImpact) {
                    if(cf.sounds.Length > 0 && Audio.enabled) {
                        GameSound audioObject = Audio.PlayClipAt(cf.sounds[Random.Range(0, cf.sounds.Length)], contact.point);
                        audioObject.volume = impact * cf.volume;
                        // The pitch is spread evenly around 1, so randomPitch 0.5 gives a pitch
                        // anywhere from 0.5 to 1.5.
                        audioObject.source.pitch = 1 + (-1f + Random.value * 2f) * cf.randomPitch;
                        audioObject.source.minDistance = 4;
                    }
                    if(cf.effects.Length > 0) {
                        GameEffect effect = Instantiate(cf.effects[Random.Range(0, cf.effects.Length)], contact.point, Quaternion.identity);
                        if(skin) {
                            effect.SetParticleColor(skin.color);
                        } 
                    }
                    collided = true;
                    break;
                }
            }
        }
    }
}
