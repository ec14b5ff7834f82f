/*
 * Describes the fish model: it sets its name to Fish, passes the path "TypeModel/Fish" to
 * FindModel when constructed, and reports a blue colour.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Fishes
{
public class FishModel : ModelBase
{
	public FishModel()
	{
		this.m_ModelName = Model.Fish;
		base.FindModel(this.GetModelPath());
	}

	public override Color GetColor()
	{
		return new Color(0f, 0.5f, 0.8f);
	}

	public override string GetModelPath()
	{
		return "TypeModel/Fish";
	}
}
}
