/*
 * A Node with no members of its own; ExplorePage closes it together with the other nodes.
 */
using Miroza.UI;

public class ExploreMaskNode : Node
{

}
