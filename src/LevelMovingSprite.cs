using System;
using UnityEngine;

/// <summary>
/// Sways the sprite back and forth around the z axis, picking a new random target angle each time
/// the previous one is reached.
/// </summary>
public class LevelMovingSprite : MonoBehaviour
{
    Vector4 m_RotationLimit;

    Transform m_Transform;

    bool m_CurGoal = false;
    float m_CurRotGoal = 0;
    float m_CurRotSpeed = 0;
    int m_CurRotGoalDir = 0;

    void Awake()
    {
        m_Transform = transform;

        DynamicFields df = GetComponent<DynamicFields>();
        if (df != null)
        {
            // "rot" is read as (min angle, max angle, min duration, max duration), the durations
            // in milliseconds; without DynamicFields all four stay zero.
            m_RotationLimit = Utils.ToVector4(df.GetValue("rot"));
        }

        Rotation = 0.0f;
    }

    void Update()
    {
        float fRotation = Rotation;

        if (!m_CurGoal)
        {
            m_CurRotGoal = UnityEngine.Random.Range(m_RotationLimit.x, m_RotationLimit.y);
            // Speed in degrees per second: e.g. going from 0 to 10 degrees over 500 ms gives 10 /
            // 500 * 1000 = 20. Without a duration (no DynamicFields, or zero durations) the sprite
            // does not move.
            float duration = UnityEngine.Random.Range(m_RotationLimit.z, m_RotationLimit.w);
            m_CurRotSpeed = duration > 0 ? (m_CurRotGoal - fRotation) / duration * 1000.0f : 0;
            m_CurRotGoalDir = m_CurRotGoal > fRotation ? 1 : -1;
            m_CurGoal = true;
        }

        Rotation = fRotation + m_CurRotSpeed * Time.deltaTime;

        // Overshoot is clamped to the goal so the next random goal starts from the exact limit.
        if ((m_CurRotGoalDir == 1 && Rotation >= m_CurRotGoal) || (m_CurRotGoalDir == -1 && Rotation <= m_CurRotGoal))
        {
            Rotation = m_CurRotGoal;
            m_CurGoal = false;
        }
    }

    //we need to rotate it like this due to sprite flipping
    float m_Rotation;
    float Rotation
    {
        get { return m_Rotation; }
        // Sets the absolute world rotation rather than a local one, so any parent rotation is
        // ignored.
        set { m_Rotation = value; m_Transform.rotation = Quaternion.AngleAxis(value, Vector3.forward); }
    }
}
