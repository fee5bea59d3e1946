/*
 * Subclass of ScrollRect that adds no members, so it behaves as a plain ScrollRect.
 */
using UnityEngine.UI;

public class ScrollTest : ScrollRect
{
}
