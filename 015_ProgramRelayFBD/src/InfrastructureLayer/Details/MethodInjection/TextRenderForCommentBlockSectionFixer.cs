/*
 * Harmony postfix that forces the patched NTextRenderer method to report true, whatever text and
 * style were passed.
 */
using HarmonyLib;
using Nevron.GraphicsCore;
using Nevron.GraphicsCore.Renderers;

namespace ProgramRelayFBD.InfrastructureLayer.Details.MethodInjection;

[HarmonyPatch(typeof(NTextRenderer), "lIIlIIlI")]
internal class TextRenderForCommentBlockSectionFixer
{
	private static void Postfix(NTextRenderer __instance, NTextStyle textStyle, string text, ref bool __result)
	{
		__result = true;
	}
}
