/// <summary>
/// Holds one game state's id, name, colour and card, set together by the constructor; its read-only
/// properties return the public fields as they currently are.
/// </summary>
public class GameState {

    public int id;
    public string name;
    public int color;
    public int card;


    public GameState(int id, string name, int color, int card){
        this.id = id;
        this.name = name;
        this.color = color;
        this.card = card;
    }

    /// <summary>
    /// Properties read the fields directly, so later writes to the public fields show through them.
    /// </summary>
    public int Id{
    	get{
    		return id;
    	}
    }

    public int Card{
    	get{
    		return card;
    	}
    }

    public int Color{
    	get{
    		return color;
    	}
    }

    public string Name{
    	get{
    		return name;
    	}
    }
}
