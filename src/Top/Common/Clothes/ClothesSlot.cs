/*
 * Clothing slots spaced ten apart, from Head at 0 to RightToe at 220, leaving nine unused values
 * between neighbours; body slots come first, then external layers, headwear and left/right
 * accessory pairs.
 */
namespace Brarorix.Top.Common.Clothes
{
    public enum ClothesSlot
    {
        Head = 0,
        Face = 10,
        Body = 20,
        Arms = 30,
        Forearms = 40,
        Hands = 50,
        Thighs = 60,
        Shins = 70,
        Foots = 80,
        ExternalBody = 90,
        ExternalFoots = 100,
        ExternalForearms = 110,
        Hat = 120,
        Glass = 130,
        Mask = 140,
        LeftBracelet = 150,
        RightBracelet = 160,
        LeftHuckle = 170,
        RightHuckle = 180,
        LeftPalm = 190,
        RightPalm = 200,
        LeftToe = 210,
        RightToe = 220,
    }
}
