/*
 * Tuning tables for each species. Every array follows the order of gBirdTypes, so entry i of any
 * table belongs to bird i; for example, index 6 is Robin, with size 0.2 and hard flap 2. Each
 * table has ten entries, so adding or reordering a species means changing every array the same
 * way.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour 
{
    public static string[] gBirdTypes	= {"BarnOwl","Crow","Eagle", "Macaw", "Pigeon","RingNeck","Robin","Seagull","Starling","Swan"};
    public static float[] gFlapHards	= { 1f, 1f, 0.8f, 1f, 1.1f, 1f, 2f, 1f, 1.1f, 1f };
	public static float[] gFlapSofts	= { 0.7f, 0.6f, 0.2f, 0.7f, 1f, 1f, 2f, 0.8f, 0.8f, 0.75f };
    public static float[] gWalkAnims	= { 0.7f, 0.5f, 1f, 0.8f, 0.7f, 1f, 0.7f, 1f, 1f, 0.5f };
    /// <summary>
    /// Food efficiency is 1 for every species, and every turn speed is 90 except Starling's, which
    /// is 100.
    /// </summary>
    public static float[] gFoodEfficiencies=	{ 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f };
	public static float[] gTurnSpeeds   =   { 90f, 90f, 90f, 90f, 90f, 90f, 90f, 90f, 100f, 90f };
	public static float[] gBirdSizes    =   { 0.9f, 0.8f, 1.4f, 0.9f, 0.5f, 0.5f, 0.2f, 1f,  0.3f, 1.3f};
	public static float[] gNestSizes    =   { 0.7f, 0.6f, 1.3f, 0.7f, 0.5f, 0.4f, 0.3f, 0.6f, 0.4f, 1f};
	public static float[] gEggSizes     =   { 0.7f, 0.6f, 1.3f, 0.7f, 0.5f, 0.4f, 0.3f, 0.7f, 0.4f, 1.1f};
	public static float[] gChickSizes   =   { 0.7f, 0.6f, 1.2f, 0.6f, 0.5f, 0.4f, 0.3f, 0.6f, 0.4f, 0.8f};

	/// <summary>
	/// Egg step and chick feed times are 30 for every species. Only the counts differ, ranging from
	/// 5 chick feeds for Starling to 10 egg steps for Eagle and Seagull.
	/// </summary>
	public static int[]   gEggSteps    =    {8, 7, 10, 7, 6, 6, 6, 10, 6, 6};
	public static int[]  gEggStepTimes =	{30, 30, 30, 30, 30, 30, 30, 30, 30, 30};

	public static int[] gChickFeedTimes =	{30, 30, 30, 30, 30, 30, 30, 30, 30, 30};
	public static int[] gChickFeeds =       { 8, 7,  8,  7,  6,  6, 6, 8, 5, 7};

	/// <summary>
	/// Each species has a glide, a forward and a back thrust pair, in the same species order as the
	/// other tables.
	/// </summary>
	public static Vector2[] gGlideThrusts= {new Vector2(0.09f, -0.07f), new Vector2(0.08f, -0.08f), new Vector2(0.12f, -0.12f), new Vector2(0.08f, -0.08f), 
		new Vector2(0.06f, -0.08f), new Vector2(0.07f, -0.08f), new Vector2(0.08f, -0.08f), new Vector2(0.05f, -0.04f), new Vector2(0.05f, -0.1f), new Vector2(0.04f, -0.075f) };
	public static Vector2[] gFwdThrusts=   {new Vector2(0.07f, 0.08f), new Vector2(0.07f, 0.1f), new Vector2(0.05f, 0.13f), new Vector2(0.07f, 0.1f), 
		new Vector2(0.05f, 0.1f), new Vector2(0.05f, 0.1f), new Vector2(0.07f, 0.1f), new Vector2(0.08f, 0.05f), new Vector2(0.1f, 0.1f), new Vector2(0.05f, 0.1f) };
	public static Vector2[] gBackThrusts=  {new Vector2(0.01f, 0.14f), new Vector2(0.01f, 0.16f), new Vector2(0f, 0.2f), new Vector2(0.01f, 0.18f), 
		new Vector2(0.05f, 0.16f), new Vector2(0.05f, 0.14f), new Vector2(0.01f, 0.2f), new Vector2(0f, 0.13f), new Vector2(0.01f, 0.3f), new Vector2(0.01f, 0.15f) };
}
