/*
 * Subclasses TowerPlace without adding or overriding anything.
 */
using TDCore;

public class ShipsTowerPlace : TowerPlace
{
}
