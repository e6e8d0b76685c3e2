/*
 * Places a player's visual in a fixed layout chosen by how many players there are, and animates it
 * each frame. A static table holds one array of local positions for each player count. SetPosition
 * picks one entry as the target. Update spins the object at a constant rate and eases its local
 * position toward that target.
 */
using UnityEngine;
using Tools;

public class PlayerPresentation : MonoBehaviour
{	
    public Vector3 RotationSpeed;
    public Vector3 TargetPosition { get; set; }

    public float PositionLerpSpeed = 4;

    private Transform tForm;

    /// <summary>
    /// Indexed first by player count minus one, then by zero-based player number, so row n holds
    /// n+1 positions. The static constructor fills rows 0 to 7.
    /// </summary>
    private static Vector3[][] Positions;

    static PlayerPresentation()
    {
        Positions = new Vector3[PlayerInfo.MaxAllowedPlayers][];
		
        Positions[0] = new Vector3[] {
			new Vector3(0, 0.140f, 0.6f)
		
		};

        Positions[1] = new Vector3[]{
			new Vector3(-0.36f, 0.15f, 0.7f),
            new Vector3(0.36f, 0.15f, 0.7f)
		};


        Positions[2] = new Vector3[]{
			new Vector3(-0.48f, 0.18f, 0.8f),
			new Vector3(0.48f, 0.18f, 0.8f),
            new Vector3(0, 0.18f, 0.8f)
			};

        Positions[3] = new Vector3[]{
			new Vector3(-0.69f, 0.2f, 0.95f),
			new Vector3(0.69f, 0.2f, 0.95f),
            new Vector3(0.25f, 0.2f, 0.95f),
            new Vector3(-0.25f, 0.2f, 0.95f)
			};

        // From five players on, the slots form two rows, at heights 0.53 and -0.06.
        Positions[4] = new Vector3[]{
            new Vector3(-0.8f, 0.53f, 1.3f),
            new Vector3(0.8f, 0.53f, 1.3f),          
            new Vector3(0.43f, -0.06f, 1.3f),
            new Vector3(-0.43f, -0.06f, 1.3f),
            new Vector3(0f, 0.53f, 1.3f),
        };

        Positions[5] = new Vector3[]{
            new Vector3(-0.8f, 0.53f, 1.3f),            
            new Vector3(0.8f, 0.53f, 1.3f),      
            new Vector3(0.8f, -0.06f, 1.3f),
            new Vector3(-0.8f, -0.06f, 1.3f),
            new Vector3(0f, 0.53f, 1.3f),            
            new Vector3(0f, -0.06f, 1.3f)
        };

        Positions[6] = new Vector3[]{
            new Vector3(-0.8f, 0.53f, 1.3f),
            new Vector3(0.8f, 0.53f, 1.3f), 
            new Vector3(0.94f, -0.06f, 1.3f),
            new Vector3(-0.94f, -0.06f, 1.3f),
            new Vector3(0f, 0.53f, 1.3f),
            new Vector3(-0.335f, -0.06f, 1.3f),
            new Vector3(0.335f, -0.06f, 1.3f)

        };


        Positions[7] = new Vector3[]{
            new Vector3(-0.94f, 0.53f, 1.3f),
            new Vector3(0.94f, 0.53f, 1.3f),            
            new Vector3(0.94f, -0.06f, 1.3f),
            new Vector3(-0.94f, -0.06f, 1.3f),
            new Vector3(0.335f, 0.53f, 1.3f),
            new Vector3(-0.335f, -0.06f, 1.3f),
            new Vector3(0.335f, -0.06f, 1.3f),
            new Vector3(-0.335f, 0.53f, 1.3f)
        };
    }

    void Awake()
    {
        tForm = transform;
    }

    void Update () {
        tForm.Rotate(RotationSpeed * Time.deltaTime);

		// Each frame covers the fraction PositionLerpSpeed * deltaTime of the remaining distance,
		// for example 4 * 0.016 = 0.064, so movement slows near the target. Within 0.01 the
		// position is left unchanged.
		if(Vector3.Distance(tForm.localPosition, TargetPosition) > 0.01f)
		tForm.localPosition = Vector3.Lerp(tForm.localPosition, TargetPosition, PositionLerpSpeed * Time.deltaTime);

	}
	
	public void SetPosition(int numberOfPlayers, int playerNumber)
	{  
	    // For example, SetPosition(3, 2) gives (0, 0.18, 0.8). playerNumber must be below
	    // numberOfPlayers, or indexing throws.
	    TargetPosition = Positions[numberOfPlayers-1][playerNumber];		
	}
}
