// Stand-in for the car physics package of the timed driving levels (VehicleParent, VehicleStats,
// VehicleDamage, DetachablePart, StuntDetect), which is not available here: VehicleParent turns its
// inputs into a speed and a heading each fixed step and moves its Rigidbody (a held brake reverses once
// stopped; a kinematic body holds the car at rest); VehicleStats reads them.
using UnityEngine;

public class VehicleParent : MonoBehaviour
{
    public float maxSpeed = 30f, reverseSpeed = 8f, acceleration = 8f, brakeDeceleration = 20f, turnRate = 60f;
    public float accelInput, brakeInput, ebrakeInput, steerInput;
    public bool boostButton;
    public float speed { get; private set; }

    public void SetAccel(float f) => accelInput = Mathf.Clamp01(f);
    public void SetBrake(float f) => brakeInput = Mathf.Clamp01(f);
    public void SetEbrake(float f) => ebrakeInput = Mathf.Clamp01(f);
    public void SetSteer(float f) => steerInput = Mathf.Clamp(f, -1f, 1f);
    public void SetBoost(bool b) => boostButton = b;
    public void SetPitch(float f) { }
    public void SetYaw(float f) { }
    public void SetRoll(float f) { }
    public void SetUpshift(float f) { }
    public void SetDownshift(float f) { }

    void FixedUpdate()
    {
        var body = GetComponent<Rigidbody>();
        if (body && body.isKinematic) { speed = 0f; return; }
        float dt = Time.deltaTime, top = boostButton ? maxSpeed * 1.5f : maxSpeed;
        float braking = Mathf.Max(brakeInput, ebrakeInput);
        // The brake acts as reverse: once the car has stopped, a held brake drives it backwards.
        if (brakeInput > 0f && ebrakeInput == 0f && speed <= 0f)
            speed = Mathf.MoveTowards(speed, -reverseSpeed * brakeInput, acceleration * dt);
        else
            speed = braking > 0f ? Mathf.MoveTowards(speed, 0f, brakeDeceleration * braking * dt)
                : Mathf.MoveTowards(speed, accelInput * top, acceleration * dt);
        transform.rotation = Quaternion.AngleAxis(steerInput * turnRate * dt * Mathf.Min(1f, speed / 5f), Vector3.up) * transform.rotation;
        if (body) body.velocity = transform.forward * speed;
    }
}

/// <summary>Speed in km/h, gear and engine revolutions read from the VehicleParent.</summary>
public class VehicleStats : MonoBehaviour
{
    public float gearSpan = 8f;

    float MetresPerSecond => Mathf.Abs(GetComponent<VehicleParent>().speed);
    public float Speed => MetresPerSecond * 3.6f;
    public string Gear => MetresPerSecond < 0.1f ? "N" : (1 + (int)(MetresPerSecond / gearSpan)).ToString();
    public float RPM => 800f + MetresPerSecond % gearSpan / gearSpan * 8200f;
}

/// <summary>Parts knocked loose in crashes; Repair puts every one back.</summary>
public class VehicleDamage : MonoBehaviour
{
    public Transform[] displaceParts = new Transform[0];

    public void Repair()
    {
        foreach (var part in displaceParts)
        {
            var detachable = part.GetComponent<DetachablePart>();
            if (detachable) detachable.Reattach();
        }
    }
}

public class DetachablePart : MonoBehaviour
{
    public bool detached;
    Vector3 initialPosition;
    Quaternion initialRotation;

    void Awake()
    {
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;
    }

    public void Reattach()
    {
        detached = false;
        transform.localPosition = initialPosition;
        transform.localRotation = initialRotation;
    }
}

public class StuntDetect : MonoBehaviour { }
