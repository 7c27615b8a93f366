/*
 * A player type that adds nothing and keeps every PlayerBase default.
 */
namespace Alretra.Rabbit.Gameplay
{
    public class NetworkPlayer : PlayerBase
    {
    }
}
