/// <summary>
/// Lists eleven ability kinds numbered 1 to 11, leaving zero unnamed.
/// </summary>
public enum AbilityType {
    Electricity = 0x1,
    Turret = 0x2,
    Money = 0x3,
    Fan = 0x4,
    Glue = 0x5,
    Catapult = 0x6,
    Fist = 0x7,
    Nuke = 0x8,
    Doom = 0x9,
    Blackhole = 0xa,
    Trophy = 0xb,
}
