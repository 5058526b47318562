/// <summary>
/// Holds one player's colour, card, score and name, all set by the constructor; the properties only
/// read the public fields back.
/// </summary>
public class CPlayer {
	public int color;
	public int card;
	public int score;
	public string name;

	public CPlayer(int color, int card, int score, string name) {
		this.color = color;
		this.card = card;
		this.score = score;
		this.name = name;
	}

    public int Color{
    	get{
    		return color;
    	}
    }

    /// <summary>
    /// Returns the field as it stands, so any direct write to score shows here.
    /// </summary>
    public int Score{
    	get{
    		return score;
    	}
    }

    public int Card{
    	get{
    		return card;
    	}
    }

    public string Name{
    	get{
    		return name;
    	}
    }


}
