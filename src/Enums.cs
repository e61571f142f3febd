/// <summary>
/// Kind of a line in the selling conversation.
/// </summary>
public enum DialogueType { Intro, Product, Offer, Accept, Defeat }

/// <summary>
/// Looping animation of a background character.
/// </summary>
public enum DummyTask { Carry_And_Walk, Talk, Counting, Happy, ScareCrow, Fishing_Loop }

/// <summary>
/// Whose health a HealthManager keeps.
/// </summary>
public enum Mode { Player, Animal }
