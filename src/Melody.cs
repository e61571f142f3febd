/// <summary>
/// One tune of the melody game: its name and the chords to play.
/// </summary>
[System.Serializable]
public class Melody
{
    public string Name;
    public string Chords;
}
