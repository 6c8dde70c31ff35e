/*
 * A kind of thing that adds no behaviour of its own.
 */
using Framework;

public class Pet : Thing
{
}
