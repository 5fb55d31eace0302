/*
 * Bot editor screen with no behaviour beyond the shared screen base.
 */
using UnityEngine;

namespace GARVINOR.Games.Gladiabots
{
	public class BotEditorScreen : GladiabotsUIScreen
	{

	}
}
