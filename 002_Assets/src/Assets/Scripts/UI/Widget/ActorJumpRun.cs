/*
 * Moves the object every frame while Run is true. x grows steadily at runSpeed, while y bounces
 * between 0 and JUMP_Y_MAX at jumpSpeed, both measured from startPos. RandomFactor chooses the
 * starting height and direction of the bounce.
 */
using UnityEngine;
using GOLib.Tool;

public class ActorJumpRun : MonoBehaviour
{
    public static float JUMP_Y_MAX = 4;

    private static float JUMP_SPEED = 80;

    private float offsetX;
    private float offsetY;
    /// <summary>
    /// Stays 0 until OffsetFactor or RandomFactor sets it, and with 0 there is no vertical motion.
    /// </summary>
    private int offsetFactor;
    private Vector3 startPos;
    private float runSpeed;
    private Vector3 newPos = new Vector3();
    private float jumpSpeed = JUMP_SPEED;

    private bool run = true;

 	public bool Run
	{
		set { run = value; }
		get { return run; }
	}

    public Vector3 StartPos
    {
        set { startPos = value; }
    }

    public string SpriteName
    {
        set
        {
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
               sprite.spriteName = value;
            }
        }
    }

    public float JumpSpeed
    {
        set { jumpSpeed = value; }
    }

    public float OffsetY
    {
        set { offsetY = value; }
    }

    public int OffsetFactor
    {
        set { offsetFactor = value; }
    }

    public float RunSpeed
    {
        set { runSpeed = value; }
    }

    public void Reset()
    {
        offsetX = 0;
        offsetY = 0;
    }

    /// <summary>
    /// Values set through StartPos or OffsetY before Start runs are replaced here by the current
    /// position and zero.
    /// </summary>
    void Start()
    {
        startPos = gameObject.transform.localPosition;
        Reset();
    }

    /// <summary>
    /// When inOrder is false, the start height is a random fraction of JUMP_Y_MAX with a random
    /// direction. When inOrder is true, the bounce starts at 0 going up or at JUMP_Y_MAX going
    /// down.
    /// </summary>
    public void RandomFactor(bool inOrder = false)
    {
        int rand = RandomTool.IntRange(0, 1);
        float posY = 0;
        float basePos = JUMP_Y_MAX;

        if (inOrder == false)
        {
            posY = posY + RandomTool.Float() * basePos;

            basePos = posY;
        }

        OffsetFactor = (rand == 0) ? 1 : -1;
        OffsetY = (rand == 0) ? posY : basePos;
    }

    void Update()
    {
        if (run == true)
        {
            offsetY += offsetFactor * Time.deltaTime * jumpSpeed;

            // Overshoot is clamped and the direction reversed, e.g. 3.5 plus 0.016 × 80 = 4.78
            // becomes 4 moving down.
            if (offsetY > JUMP_Y_MAX || offsetY < 0)
            {
                offsetFactor *= -1;

                if (offsetY > JUMP_Y_MAX)
                {
                    offsetY = JUMP_Y_MAX;
                }
                else if (offsetY < 0)
                {
                    offsetY = 0;
                }
            }

			// offsetX is never wrapped, so the object keeps drifting until Reset is called.
			offsetX += Time.deltaTime * runSpeed;
			newPos = startPos;
            newPos.x += offsetX;
            newPos.y += offsetY;
			gameObject.transform.localPosition = newPos;
        }
    }
}
