/*
 * Animates its transform each frame. It rotates the object by a per-axis rate, keeps it along its
 * own backward axis from an origin transform or the world origin, and pulses its uniform scale.
 * Start records the starting distance and largest scale component. Update oscillates both between
 * that value and that value minus an amplitude, driven by two independent sine timers.
 */
using UnityEngine;

public class TransformDriver : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_RotationRate = Vector3.zero;

    [SerializeField]
    private float m_LinearRate = 0.0f;

    [SerializeField]
    private float m_LinearAmplitude = 0.0f;

    [SerializeField]
    private Transform m_RotationOrigin = null;

    [SerializeField]
    private float m_ScaleRate = 0.0f;

    [SerializeField]
    private float m_ScaleAmplitude = 0.0f;

    private float m_Radius = 0.0f;
    private float m_Scale = 0.0f;
    private float m_TranslationTimer = 0.0f;
    private float m_ScaleTimer = 0.0f;

    public Vector3 rotationRate
    {
        get
        {
            return m_RotationRate;
        }

        set
        {
            m_RotationRate = value;
        }
    }

    public float linearRate
    {
        get
        {
            return m_LinearRate;
        }

        set
        {
            m_LinearRate = value;
        }
    }

    public float linearAmplitude
    {
        get
        {
            return m_LinearAmplitude;
        }

        set
        {
            m_LinearAmplitude = value;
        }
    }

    public float scaleRate
    {
        get
        {
            return m_ScaleRate;
        }

        set
        {
            m_ScaleRate = value;
        }
    }

    public float scaleAmplitude
    {
        get
        {
            return m_ScaleAmplitude;
        }

        set
        {
            m_ScaleAmplitude = value;
        }
    }

    private void Start()
    {
        // This starting distance from the origin is the orbit radius before the oscillating offset
        // is subtracted.
        m_Radius = ((m_RotationOrigin == null ? Vector3.zero : m_RotationOrigin.position) - transform.position).magnitude;
        m_Scale = transform.localScale.MaxComponent();
    }

    private void Update()
    {
        m_TranslationTimer += Time.deltaTime * m_LinearRate;
        m_ScaleTimer += Time.deltaTime * m_ScaleRate;

        // Maps the sine from [-1,1] to [0,1], with the clamp guarding against rounding.
        var linearT = Mathf.Clamp01(Mathf.Sin(m_TranslationTimer) * 0.5f + 0.5f);
        var scaleT = Mathf.Clamp01(Mathf.Sin(m_ScaleTimer) * 0.5f + 0.5f);
        var velocity = m_RotationRate * Time.deltaTime;

        // The quaternion (v, 1), once normalized, rotates by 2·atan(|v|) radians about v, roughly
        // 2·|v| for small steps, and multiplying on the right applies it in local space.
        transform.localRotation = transform.localRotation *
            new Quaternion(velocity.x,
                                velocity.y,
                                velocity.z, 1.0f).normalized;
        // The object is placed behind the origin along its own forward axis, so the rotation above
        // also swings it around the origin.
        transform.position = (m_RotationOrigin == null ? Vector3.zero : m_RotationOrigin.position) - transform.forward * (m_Radius - m_LinearAmplitude * linearT);
        // Scale drops from the starting maximum by up to m_ScaleAmplitude; for example, a start of
        // 2 with amplitude 0.5 ranges from 1.5 to 2.
        transform.localScale = Vector3.one * (m_Scale - m_ScaleAmplitude * scaleT);
    }
}
