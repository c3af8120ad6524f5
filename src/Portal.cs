/*
 * Teleports tagged objects from this portal to the exit object whenever the backdrop colour number
 * behind the portal differs from its Platform's number. Trigger callbacks collect Player and Enemy
 * objects. Update reads the backdrop by a forward ray, then moves every collected object, plays a
 * sound, spawns particle copies at both ends and empties the list. Particle emission is on while
 * the numbers differ and off while they match. When gameMode is 4, both Platform components are
 * destroyed and both sprites set white.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : MonoBehaviour
{

    public GameObject exit;
    public GameObject particle;

    List<GameObject> objectsIn = new List<GameObject>();
    int currentColour;
    Platform myPlatform;
    LayerMask mask;
    GameObject entryParticle;
    GameObject exitParticle;
    bool particlesActive = true;
    List<ParticleSystem> particleEffects = new List<ParticleSystem>();
    /// <summary>
    /// White marks colours not yet read. Update re-reads the sprite and retints the particles every
    /// frame while it stays white.
    /// </summary>
    Color spriteColor = Color.white;

    // Use this for initialization
    void Start()
    {
        mask = 1 << LayerMask.NameToLayer("BackPlane");
        myPlatform = GetComponent<Platform>();
        if (GameManager.instance.gameMode == 4) {
            Destroy(myPlatform);
            Destroy(exit.GetComponent<Platform>());
            gameObject.GetComponent<SpriteRenderer>().color = Color.white;
            exit.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (spriteColor == Color.white) {
            spriteColor = gameObject.GetComponent<SpriteRenderer>().color;
            particleEffects.Clear();
            Vector3 darkenedColor = Vector3.zero;
            foreach (ParticleSystem part in gameObject.GetComponentsInChildren<ParticleSystem>()) {
                darkenedColor.x = spriteColor.r;
                darkenedColor.y = spriteColor.g;
                darkenedColor.z = spriteColor.b;
                // Entry particles get the sprite colour scaled to RGB length 0.75, e.g. (1, 1, 0)
                // becomes about (0.53, 0.53, 0). Exit particles get the colour unchanged. Each
                // system keeps its own alpha.
                darkenedColor = darkenedColor.normalized * 0.75f;
                part.GetComponent<ParticleSystem>().startColor = new Color(darkenedColor.x, darkenedColor.y, darkenedColor.z, part.GetComponent<ParticleSystem>().startColor.a);
                particleEffects.Add(part);
            }
            foreach (ParticleSystem part in exit.GetComponentsInChildren<ParticleSystem>()) {
                part.GetComponent<ParticleSystem>().startColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, part.GetComponent<ParticleSystem>().startColor.a);
                particleEffects.Add(part);
            }
        }

        RaycastHit hit;
        // In gameMode 4 no ray is cast, so currentColour keeps its last value, which starts at 0.
        if (GameManager.instance.gameMode != 4 && Physics.Raycast(transform.position, Vector3.forward, out hit, 30f, mask)) {
            BackPlane col = hit.collider.gameObject.GetComponent<BackPlane>();
            if (col) {
                currentColour = col.backNumber;
            }
        }

        // Teleport runs on any frame with a mismatch and at least one tracked object. The list is
        // then replaced, so a moved object must re-enter the trigger to be taken again. Only
        // objects with a non-remote MovementController add to the numPortal stat.
        if (currentColour != myPlatform.GetColorNum()) {
            if (exit != null && objectsIn.Count > 0) {
                if (particle != null) {
                    SpawnParticle();
                }
                SoundManager.Play("Environment/PortalSound");
                foreach (GameObject obj in objectsIn) {
                    if (obj != null) {
                        obj.transform.position = exit.gameObject.transform.position;
                        MovementController mc = obj.GetComponent<MovementController>();
                        if (mc != null && !mc.GetIsRemote()) {
                            StatTracker.ModStat("numPortal", 1);
                        }
                    }
                }
                objectsIn = new List<GameObject>();
            }
            if (!particlesActive) {
                for(int i = 0; i < particleEffects.Count; i++){
                    particleEffects[i].enableEmission = true;
                }
                particlesActive = true;
            }
        } else if (currentColour == myPlatform.GetColorNum() && particlesActive) {
            for (int i = 0; i < particleEffects.Count; i++) {
                particleEffects[i].enableEmission = false;
            }
            particlesActive = false;
        }
    }

    /// <summary>
    /// Only Player and Enemy tags are tracked, and each object at most once.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (AllowPassage(other.gameObject.tag)) {
            if (!objectsIn.Contains(other.gameObject)) {
                objectsIn.Add(other.gameObject);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (AllowPassage(other.gameObject.tag)) {
            if (objectsIn.Contains(other.gameObject)) {
                objectsIn.Remove(other.gameObject);
            }
        }
    }

    /// <summary>
    /// Spawns two copies of the particle prefab, one here and one at the exit, tinted with the
    /// portal's sprite colour. Nothing here destroys them.
    /// </summary>
    void SpawnParticle()
    {
        entryParticle = (GameObject)Instantiate(particle);
        entryParticle.transform.position = transform.position;
        foreach (ParticleSystem part in entryParticle.GetComponentsInChildren<ParticleSystem>()) {
            part.GetComponent<ParticleSystem>().startColor = spriteColor;
        }
        exitParticle = (GameObject)Instantiate(particle);
        exitParticle.transform.position = exit.transform.position;
        foreach (ParticleSystem part in exitParticle.GetComponentsInChildren<ParticleSystem>()) {
            part.GetComponent<ParticleSystem>().startColor = spriteColor;
        }
    }

    bool AllowPassage(string objectTag)
    {
        return (objectTag == "Player" || objectTag == "Enemy");
    }
}
