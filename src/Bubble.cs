/*
 * Falling collectable bubble that sinks at a caller-given speed while weaving sideways on a sine
 * wave. Setting IsGoodBubble only flags a material change, which the next Reset applies to the
 * bubble and its particles. Collect hides the bubble and bursts particles, while Kill hides it and
 * stops them.
 */
using UnityEngine;

public class Bubble : DodgeAndCollectCollectable {
    public Material m_GoodMaterial;
    public Material m_BadMaterial;

    public AudioClip m_GoodPopAudioClip;
    public AudioClip m_BadPopAudioClip;
    protected float m_OriginalX;

    bool m_IsGoodBubble = true;

    public int m_OnPopParticleCount = 30;

    public float m_Volume = 1f;
    public float m_Pitch = 1f;

    bool m_MaterialNeedsSetting = false;

    public bool IsGoodBubble {
        get { return m_IsGoodBubble; }
        set {
            // The flag stays set until Reset consumes it, so only a real change triggers the
            // material swap.
            m_MaterialNeedsSetting = m_MaterialNeedsSetting || !(m_IsGoodBubble == value);
            m_IsGoodBubble = value;
        }
    }

    public override void Awake() {
        base.Awake();

        m_Particles = GetComponentInChildren<ParticleSystem>();
        if (m_Particles == null) {
            Debug.LogWarning(this + " could not find ParticleSystem Component!");
        }

        //disabled at start otherwise it'll be seen popped in the menu
        renderer.enabled = false;
    }

    public override void Start() {
        base.Start();
    }

    /// <summary>
    /// Respawns at a lane: the start x becomes the centre of the sideways weave, and amplitude and
    /// phase are re-rolled from zero up to the given maxima.
    /// </summary>
    public void Reset(Vector3 inStartPosition, Vector3 inStartScale, int inLaneIndex, float inSinRandomAmplifyMax, float inSinRandomFreqMax) {
        m_Transform.localPosition = inStartPosition;
        m_OriginalX = m_Transform.localPosition.x;
        m_LaneIndex = inLaneIndex;
        m_Transform.localScale = inStartScale;

        m_SinRandomAmplify = UnityEngine.Random.Range(0, inSinRandomAmplifyMax);
        // This value is added to Time.time inside the sine in Move, shifting its phase.
        m_SinRandomFreq = UnityEngine.Random.Range(0, inSinRandomFreqMax);

        m_IsAlive = true;
        m_IsCollected = false;

        if (m_MaterialNeedsSetting) {
            m_MaterialNeedsSetting = false;
            Material newMat = m_IsGoodBubble ? m_GoodMaterial : m_BadMaterial;
            if (newMat == null) {
                Debug.LogWarning("Bubble could not find material!");
            } else {
                renderer.sharedMaterial = newMat;
                if (m_Particles != null) {
                    m_Particles.renderer.sharedMaterial = newMat;
                }
            }
        }
        renderer.enabled = true;
    }

    public override void Move(float inSpeed) {
        Vector3 pos = m_Transform.localPosition;

        // x is recomputed from the stored centre every frame, so the weave never drifts. y drops
        // by inSpeed units per second.
        pos.x = m_OriginalX + (m_SinRandomAmplify * Mathf.Sin(Time.time + m_SinRandomFreq));
        
        pos.y -= inSpeed * Time.deltaTime;
        m_Transform.localPosition = pos;
    }

    /// <summary>
    /// The renderer is hidden and the particles are emitted in one burst of m_OnPopParticleCount.
    /// </summary>
    public override void Collect() {
        m_IsCollected = true;

        renderer.enabled = false;

        m_Particles.Play();
        m_Particles.Emit(m_OnPopParticleCount);
    }

    public override void Kill() {
        m_IsAlive = false;
        renderer.enabled = false;

        m_Particles.Stop();
    }
}
