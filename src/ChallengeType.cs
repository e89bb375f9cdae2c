/// <summary>
/// The record a ship skin's challenge asks for; each is a field of Var.
/// </summary>
public enum ChallengeType { none, bestDistance, bestFlipsInJump, bestFlipsInRun, perfectLandingStreak, bestEndOfRunScore, totalFlips, totalDistance };
