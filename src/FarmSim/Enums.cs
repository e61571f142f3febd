namespace FarmSim
{
    /// <summary>
    /// The task a level step gives the player; the first four are field jobs done with a vehicle.
    /// </summary>
    public enum FarmersJob { none, cultivate, sow, spray, harvest, Fishing, Cut_Wood, Collect_Eggs }

    /// <summary>
    /// WHEAT is another name for Wheat.
    /// </summary>
    public enum FarmableCrop { none, Wheat, Barley, Canola, WHEAT = Wheat }

    /// <summary>
    /// What an animal is doing; AnimalHandler acts on it each frame.
    /// </summary>
    public enum AnimalTask { Idle, RandomWalk, Feeding, Chasing, Attack, Death }

    /// <summary>
    /// How CameraController moves the camera.
    /// </summary>
    public enum CameraType { FollowCar, FollowPerson, GivingRoundView, Idle }
}
