/*
 * Save record for one stone mini scene: a finished flag plus one PersistantData_StGeneratorRock
 * for each generator rock. The stone stage export fills it and sets finished when the live mini
 * scene slot is null. The import passes both fields to CreateNextMiniScene.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using TalreLin.Compression;
using TalreLin.BigNumbers.Core;
using TalreLin.BigNumbers.Core.Models.Gold;
using TalreLin.BigNumbers.Core.Models.Fishes;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Models.Apples;
using TalreLin.BigNumbers.Core.Client.Runtime;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.Diagnostics.Logs;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Market;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.ThirdParty.Persistence;

public class PersistantData_StMiniScene : PersistantData_Base
	{
		public bool finished = false;
		public List<PersistantData_StGeneratorRock> rocks = new List<PersistantData_StGeneratorRock>();
	}
