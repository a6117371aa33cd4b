/*
 * Base for the level controller, whose singleton type is LevelController; LevelStart does nothing.
 */
using UnityEngine;
using FS.Controllers;

namespace MatchThree.Controllers
{
	public abstract class AbstractLevelController : AbstractController<LevelController>
	{
		protected void LevelStart()
		{
		}
	}
}
