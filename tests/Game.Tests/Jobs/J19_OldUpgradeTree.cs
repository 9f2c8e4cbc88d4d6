/*
 * Sets up the older game's data and drives three of its front end screens. The data includes the
 * money, equipment, inventory and research trees held under one GameData root. One flow taps a
 * drone's purchase button and then its damage upgrade, first without enough money and then with
 * enough. Another opens the research tree screen for the first time and taps from the unlock tree
 * into a gun's upgrade tree and back. The last selects guns on the weapons screen before and after
 * one is bought. Taps go through CreateInput's camera and input manager, so CreateData and
 * CreateInput must both run before any button is built.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J19_OldUpgradeTree : GameTest
{
	// The older game's GameData (player money, the equipment and the inventory) and the missile drone's page of the
	// upgrade tree: its purchase, which unlocks (UnlockLink) the Damage upgrade.
	private static GameData CreateData()
	{
		GameObject root = new GameObject("GameData");
		root.active = false;
		root.AddComponent<GameData>();
		Child(root, "PlayerData").AddComponent<PlayerData>();
		GameObject equipment = Child(root, "EquipmentData");
		equipment.AddComponent<EquipmentData>();
		UnlockableEquipment mp5 = Child(equipment, "MP5").AddComponent<UnlockableEquipment>();
		mp5.gameObject.AddComponent<GunStats>();
		UnlockableEquipment g18 = Child(equipment, "G18").AddComponent<UnlockableEquipment>();
		// Clearing m_primaryWeapon marks the G18 as the secondary gun, to match the inventory slot
		// it fills.
		g18.gameObject.AddComponent<GunStats>().m_primaryWeapon = false;
		mp5.m_niceName = "MP5 Sub";
		UnlockableEquipment ak = Child(equipment, "AK47").AddComponent<UnlockableEquipment>();
		ak.m_cost = 900;
		ak.gameObject.AddComponent<GunStats>();
		UnlockableEquipment drone = Child(equipment, "MissileDrone").AddComponent<UnlockableEquipment>();
		drone.m_cost = 1500;
		MissileDroneStats stats = drone.gameObject.AddComponent<MissileDroneStats>();
		stats.m_damageCurve = new[] { 10.0f, 20.0f, 40.0f };
		Inventory inventory = Child(root, "Inventory").AddComponent<Inventory>();
		inventory.m_primary = mp5;
		inventory.m_secondary = g18;
		GameObject trees = Child(root, "ResearchTrees");
		trees.AddComponent<ResearchTreeContainer>();
		Child(trees, "MP5_ResearchTree").AddComponent<ResearchTree>().m_equipmentID = "MP5";
		root.active = true;

		// An empty screen list is enough for the screens that look up this manager.
		Create<FrontEndScreens>("FrontEndScreens", s => s.m_screens = new GameObject[0]);
		Create<FrontEndAudioManager>("FrontEndAudio", a =>
		{
			// Each purchase and selection sound gets a clip, so the buttons that play them have
			// one to play.
			a.m_purchaseUpgradeButtonPress = new SFXClip();
			a.m_purchaseWeaponButtonPress = new SFXClip();
			a.m_changeWeaponButtonPress = new SFXClip();
			a.m_confirmButtonPress = new SFXClip();
		});
		Create<FrontEndConfirmPopup>("ConfirmPopup", p => p.m_promptText = Child(p.gameObject, "Prompt").AddComponent<SpriteText>());
		return root.GetComponent<GameData>();
	}

	// The front end's camera and the input manager that turns its touches into presses.
	private static Camera CreateInput()
	{
		Create<FrontEndInputManager>("FrontEndInputManager");
		// The camera sits at z -10 looking along +z, toward the buttons placed at z 0.
		return Create<Camera>("FrontEndCamera", c => c.transform.position = new Vector3(0.0f, 0.0f, -10.0f));
	}

	/// <summary>
	/// Builds an inactive button at height 0 and the given x, with a collider and the Padlock,
	/// Dollar and Text children that purchase and upgrade buttons switch between; the caller
	/// activates it once its fields are set.
	/// </summary>
	private static T Button<T>(GameObject parent, string name, float x) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.parent = parent.transform;
		// Buttons at different x, such as -2 and 2, keep their colliders apart, so a tap at one
		// position hits one button.
		go.transform.position = new Vector3(x, 0.0f, 0.0f);
		go.AddComponent<BoxCollider>();
		Child(go, "Padlock");
		Child(go, "Dollar");
		Child(go, "Text").AddComponent<SpriteText>();
		return go.AddComponent<T>();
	}

	[Fact]
	public void BuyingTheDroneUnlocksItsUpgradeWhichIsBoughtWithCredits()
	{
		CreateData();
		Camera camera = CreateInput();
		GameObject tree = new GameObject("MissileDroneTree");
		tree.AddComponent<ResearchTree>().m_equipmentID = "MissileDrone";
		tree.transform.parent = GameData.GetResearchTreeContainer().transform;	// its Start puts the trees on the UI layer
		EquipmentPurchase purchase = Button<EquipmentPurchase>(tree, "Purchase", -2.0f);
		purchase.m_equipmentToUnlock = tree.GetComponent<ResearchTree>();
		EquipmentUpgrade upgrade = Button<EquipmentUpgrade>(tree, "DamageUpgrade", 2.0f);
		upgrade.m_upgradeMessage = "Damage";
		upgrade.m_cost = 600;
		Create<UnlockLink>("Link", l => l.m_unlockRecievers = new[] { upgrade.gameObject }, purchase.transform);
		purchase.gameObject.active = true;
		upgrade.gameObject.active = true;
		Run(0.1f);
		Assert.True(purchase.transform.Find("Padlock").gameObject.active);
		// The 1500 cost is shown with the "CR." prefix while the drone is still locked.
		Assert.Equal("CR.1500", purchase.GetComponentInChildren<SpriteText>().Text);

		// the link of the item before it unlocks the drone
		purchase.SendMessage("OnUnlocked");
		Assert.True(purchase.transform.Find("Dollar").gameObject.active);
		Assert.True(purchase.CanBeBought());
		J45_OldFrontEnd.Tap(camera, purchase.transform);
		// 2000 - 1500 leaves 500.
		Assert.Equal(500, GameData.GetPlayerData().GetMoney());
		Assert.True(GameData.GetEquipmentData().IsOwned("MissileDrone"));
		Assert.Equal("OWNED", purchase.GetComponentInChildren<SpriteText>().Text);
		// The bought drone lands in the third special slot, index 2, where it is flagged as new.
		Assert.Equal("MissileDrone", GameData.GetInventory().GetSpecial3().name);
		Assert.True(GameData.GetInventory().IsSpecialWeaponNew(2));

		// the drone's link unlocked the upgrade; 500 credits is not enough for it
		Assert.Equal(Color.red, upgrade.GetComponentInChildren<SpriteText>().color);
		J45_OldFrontEnd.Tap(camera, upgrade.transform);
		Assert.False(upgrade.HasBeenPurchased());
		Assert.True(FrontEndConfirmPopup.Instance().gameObject.active);
		Assert.StartsWith("You have not earned enough credits", FrontEndConfirmPopup.Instance().m_promptText.Text);

		GameData.GetPlayerData().PurchaseMoney(200);
		J45_OldFrontEnd.Tap(camera, upgrade.transform);
		Assert.True(upgrade.HasBeenPurchased());
		Assert.Equal(100, GameData.GetPlayerData().GetMoney());
		Assert.Equal(1, GameData.GetEquipmentData().GetEquipment("MissileDrone").GetComponent<MissileDroneStats>().GetDamageStat());
		Assert.Equal(0.5f, GameData.GetEquipmentData().GetEquipment("MissileDrone").GetComponent<MissileDroneStats>().GetStatsBarDamageValue());
	}

	// The old research tree screen as its scene holds it (the unlock tree below it, its node tree a prefab), opened for the first time.
	[Fact]
	public void ResearchTreeShowsItsNodesOnTheFirstOpeningAndATapOpensAnUpgradeTree()
	{
		CreateData();
		Camera camera = CreateInput();
		// The animation manager gets a camera node that carries an Animation with an empty clip.
		Create<FrontEndAnimations>("FrontEndAnimations", a => (a.m_cameraNode = Child(a.gameObject, "CameraNode").transform).gameObject.AddComponent<Animation>().clip = new AnimationClip());
		GameObject nodes = new GameObject("UnlockTreeAsset");
		foreach (string name in new[] { "MP5_Node", "AK47_Node" })
		{
			GameObject node = Child(nodes, name);
			node.layer = LayerMask.NameToLayer("FrontEnd");
			// Child has already added the node, so childCount places MP5_Node at x 1 and AK47_Node
			// at x 2, away from each other and from the close button at x 3.
			node.transform.localPosition = new Vector3(nodes.transform.childCount, 0.0f, 0.0f);
			node.AddComponent<MeshRenderer>();
			Child(node, "Padlock").AddComponent<MeshRenderer>();
		}
		Engine.RegisterPrefab("ResearchTree/UnlockTreeAsset", nodes);
		GameObject title = new GameObject("GunTitleText");
		Child(title, "Text").AddComponent<SpriteText>();
		Engine.RegisterPrefab("ResearchTree/GunTitleText", title);
		ResearchTreeScreen screen = Create<ResearchTreeScreen>("ResearchTreeScreen", s =>
		{
			Create<EquipmentUnlockTree>("UnlockTree", t =>
			{
				t.m_authoredAssetTree = nodes;
				t.m_padLockPrefab = Child(t.gameObject, "PadlockPrefab");
				t.m_buySignPrefab = Child(t.gameObject, "BuySignPrefab");
			}, s.transform);
			s.m_upgradeTreeParentObject = Child(s.gameObject, "UpgradeTreeParent");
			s.m_upgradeTreeParentObject.AddComponent<ChildDragNavigator>();
			s.m_upgradeTreeScreenObject = Child(s.gameObject, "UpgradeTreeScreen");
			s.m_infoPanel = Child(s.gameObject, "InfoPanel").AddComponent<MeshRenderer>();
			// Empty arrays stand in for the icons, bars, labels and instructions the screen
			// updates, so it has nothing of these to touch.
			s.m_equipmentIcons = new MeshRenderer[0];
			s.m_statsBars = new GameObject[0];
			s.m_statsLabels = new SpriteText[0];
			s.m_instructions = new GameObject[0];
			GameObject close = Child(s.gameObject, "CloseUpgradeTree");
			close.layer = LayerMask.NameToLayer("FrontEnd");
			close.transform.position = new Vector3(3.0f, -2.0f, 0.0f);
			close.AddComponent<MeshFilter>();
			close.AddComponent<BoxCollider>();
			close.AddComponent<FrontEndButton>();
		});
		Assert.False(screen.gameObject.active);

		// The first activation builds the unlock tree from the asset and sets each node's label
		// and padlock from ownership.
		screen.gameObject.active = true;
		Run(0.1f);
		Transform mp5 = screen.transform.Find("UnlockTree/UnlockTreeAsset(Clone)/MP5_Node");
		Assert.True(mp5.gameObject.active);
		Assert.Equal("MP5 Sub", mp5.GetComponentInChildren<SpriteText>().Text);
		// The padlock is hidden on the owned MP5 and shown on the AK47, which is not owned.
		Assert.False(mp5.Find("Padlock").renderer.enabled);
		Assert.True(screen.transform.Find("UnlockTree/UnlockTreeAsset(Clone)/AK47_Node/Padlock").renderer.enabled);

		// a tap on the owned gun's node opens its upgrade tree in place of the unlock tree; the close button brings the unlock tree back
		J45_OldFrontEnd.Tap(camera, mp5);
		Assert.False(mp5.gameObject.active);
		Assert.True(screen.m_upgradeTreeScreenObject.active);
		Assert.NotNull(screen.transform.Find("UpgradeTreeParent/MP5_ResearchTree"));
		J45_OldFrontEnd.Tap(camera, screen.transform.Find("CloseUpgradeTree"));
		Assert.True(mp5.gameObject.active);
		Assert.False(screen.m_upgradeTreeScreenObject.active);
	}

	[Fact]
	public void WeaponsScreenEquipsOnlyOwnedGuns()
	{
		CreateData();
		UnlockableEquipment ak = GameData.GetEquipmentData().GetEquipment("AK47");
		Create<MusicManager>("Music");

		WeaponsScreen screen = Create<WeaponsScreen>("WeaponsScreen", w =>
		{
			foreach (string name in new[] { "StatsBarDamage", "StatsBarRange", "StatsBarAccuracy", "StatsBarFireRate", "ValuePrimaryWeapon" })
			{
				Child(w.gameObject, name).AddComponent<SpriteText>();
			}
			Child(w.gameObject, "IconPrimaryWeapon").AddComponent<FrontEndIcon>();
			Child(w.gameObject, "IconSecondaryWeapon").AddComponent<FrontEndIcon>();
			Child(Child(w.gameObject, "LabelWeapon1"), "Text").AddComponent<SpriteText>();
			Child(Child(w.gameObject, "LabelWeapon2"), "Text").AddComponent<SpriteText>();
			w.m_weaponBoxPrimary = Child(w.gameObject, "BoxPrimary").AddComponent<MeshRenderer>();
			// Only the primary box gets a material with a shader.
			w.m_weaponBoxPrimary.material = new Material(Shader.Find("Diffuse"));
			w.m_weaponBoxSecondary = Child(w.gameObject, "BoxSecondary").AddComponent<MeshRenderer>();
			w.m_weaponPadlocks = new[] { Child(w.gameObject, "Lock1").AddComponent<MeshRenderer>(), Child(w.gameObject, "Lock2").AddComponent<MeshRenderer>() };
			w.m_newLabels = new[] { Child(w.gameObject, "New1").AddComponent<MeshRenderer>(), Child(w.gameObject, "New2").AddComponent<MeshRenderer>() };
			w.m_weaponsPanel = new GameObject("WeaponsPanel");
			// SelectWeapon counts these IDs from 1: index 1 is MP5 and index 2 is AK47.
			w.m_primaryWeaponIDs = new[] { "MP5", "AK47" };
			w.m_secondaryWeaponIDs = new[] { "G18" };
		});
		Assert.False(screen.gameObject.active);
		screen.gameObject.active = true;
		Assert.Equal("MP5 Sub", screen.transform.Find("ValuePrimaryWeapon").GetComponent<SpriteText>().Text);
		Assert.False(screen.m_weaponPadlocks[0].enabled);
		Assert.True(screen.m_weaponPadlocks[1].enabled);

		// The AK47 is not owned yet, so selecting index 2 leaves the MP5 as primary.
		screen.SelectWeapon(2);
		Assert.Equal("MP5", GameData.GetInventory().GetPrimaryGun().name);

		ak.OnEquipmentPurchased();
		screen.SelectWeapon(1);
		Assert.Equal("MP5", GameData.GetInventory().GetPrimaryGun().name);
		screen.SelectWeapon(2);
		Assert.Equal("AK47", GameData.GetInventory().GetPrimaryGun().name);
		Assert.False(screen.m_weaponPadlocks[1].enabled);
		Assert.True(screen.m_newLabels[1].enabled);
	}
}
