/*
 * Game Center agent: SimpleAuthAgent sign-in with its own display name.
 */
using UnityEngine.SocialPlatforms;

public class GameCenterAuthAgent : SimpleAuthAgent
{

    public GameCenterAuthAgent() : base()
    {
    }

    public override string Name => "Game Center";
}
