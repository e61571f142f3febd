/*
 * Drives the camera controller, the driver director and the vehicle visuals through the static
 * Engine frame loop, and compares positions and directions within 1e-3. Follow builds an inactive
 * camera object, fills in its target, a kinematic rigidbody and one shared CameraValues set, and
 * only then activates it. Each test then advances one or more frames and checks the result against
 * values worked out from those settings.
 */
using EVP;
using FarmSim;
using UnityEngine;
using Xunit;

public class CameraTests : EngineTest
{
    /// <summary>
    /// Compares by the length of the difference instead of exact equality, because the positions
    /// come out of float rotations; on failure the message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    // Angle from +x toward +z.
    static Vector3 Dir(float degrees) => Quaternion.Euler(0, -degrees, 0) * Vector3.right;

    // Damping 100 makes the camera snap to its goal.
    static CameraController Follow(CameraType type, Vector3 position, Transform target)
    {
        // The object stays inactive while its fields are set, so the component first runs with a
        // complete setup when the object is activated at the end.
        var go = Inactive("Camera");
        go.transform.position = position;
        var c = go.AddComponent<CameraController>();
        c.cameraType = type;
        c.targetToFollow = target;
        // The rigidbody goes on the target rather than the camera; being kinematic, it stays where
        // the test placed it while the test sets its velocity by hand.
        c.targetRigidBody = target.gameObject.AddComponent<Rigidbody>();
        c.targetRigidBody.isKinematic = true;
        // Both the car and the round-view fields point at the same instance, so a test can read
        // distances from either one.
        c.cameraValuesForCar = c.cameraValuesForRoundView = new CameraValues { camDistanceFromTarget = 6, camHeightAboveTarget = 2, lookAtPointHeightAboveTarget = 1, damping = 100 };
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void FollowsCarFromBehindPullingBackWithReverseSpeedAndIdles()
    {
        var t = new GameObject("Car").transform;
        t.position = new Vector3(10, 0, 5);
        t.rotation = Quaternion.Euler(0, 30, 0);
        var c = Follow(CameraType.FollowCar, Vector3.zero, t);
        c.targetRigidBody.velocity = -t.forward * 15;
        Engine.Frame();
        var v = c.cameraValuesForCar;
        // Worked pull-back: reverse speed above 5 counts, scaled by 0.2, so 15 units/s gives s =
        // 0.2 * 10 = 2.
        float s = 0.2f * (15 - 5);
        // With s = 2, the camera is expected 6 + 3 * 2 = 12 behind the car and 2 + 2 = 4 above it.
        Near(t.position - t.forward * (v.camDistanceFromTarget + 3 * s) + Vector3.up * (v.camHeightAboveTarget + s), c.transform.position);
        // The look-at point drops by s, to 1 - 2 = -1 above the car, so the camera aims just below
        // the car's origin.
        Near((t.position + Vector3.up * (v.lookAtPointHeightAboveTarget - s) - c.transform.position).normalized, c.transform.forward);
        c.cameraType = CameraType.Idle;
        Engine.Frame();
        // In Idle, the camera is expected to face the fixed point (100, 5, 100) and no longer the
        // car.
        Near((new Vector3(100, 5, 100) - c.transform.position).normalized, c.transform.forward);
    }

    [Fact]
    public void RoundViewStepsTenDegreesClockwiseFromAnAnglePast180()
    {
        var t = new GameObject("Car").transform;
        // The car sits at the origin, and the camera starts at 200 degrees on a circle whose
        // radius equals camDistanceFromTarget.
        var c = Follow(CameraType.GivingRoundView, Dir(200) * 6, t);
        Engine.Frame();
        var v = c.cameraValuesForRoundView;
        // One frame is expected to move the camera back 10 degrees to 190, at height
        // camHeightAboveTarget.
        Near(Dir(190) * v.camDistanceFromTarget + Vector3.up * v.camHeightAboveTarget, c.transform.position);
    }

    [Fact]
    public void DirectorAimsArrowFlatAtTargetAndHidesAnimalsAfter2s()
    {
        var go = Inactive("Director");
        var d = go.AddComponent<DriverDirector>();
        d.dirArrow = Inactive("Arrow", go);
        d.dirArrow.transform.position = new Vector3(1, 2, 3);
        d.Animals = new[] { FarmLevel.Child(go, "Sheep") };
        go.SetActive(true);
        var target = new Vector3(5, 9, 6);
        d.EnableDir(target);
        Engine.Frame();
        // The expected arrow direction ignores height: (5,9,6) - (1,2,3) with y cleared is
        // (4,0,3), which normalizes to (0.8,0,0.6).
        var flat = target - d.dirArrow.transform.position;
        flat.y = 0;
        Assert.True(d.dirArrow.activeSelf);
        Near(flat.normalized, d.dirArrow.transform.forward);
        d.DisableDir();
        Assert.False(d.dirArrow.activeSelf);
        d.StartCoroutine(d.HideAnimals());
        // Running 1.9 s and then 0.2 s brackets the 2 s delay of HideAnimals from both sides.
        Engine.Run(1.9f);
        Assert.True(d.Animals[0].activeSelf);
        Engine.Run(0.2f);
        Assert.False(d.Animals[0].activeSelf);
    }

    [Fact]
    public void SteeringWheelTurnsHalfItsRangeAtFullLock()
    {
        var go = Inactive("Car");
        var visuals = go.AddComponent<VehicleVisuals>();
        visuals.steeringWheel = FarmLevel.Child(go, "Wheel").transform;
        go.GetComponent<VehicleController>().steerInput = -1;
        go.SetActive(true);
        Engine.Run(1);
        // Full left lock held for a second is expected to turn the wheel by half of
        // degreesOfRotation about local z; comparing rotated x axes checks the angle without
        // relying on Euler decomposition.
        Near(Quaternion.Euler(0, 0, 0.5f * visuals.degreesOfRotation) * Vector3.right, visuals.steeringWheel.localRotation * Vector3.right);
    }
}
