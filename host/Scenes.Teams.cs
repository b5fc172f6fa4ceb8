using System.Collections.Generic;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DragonFireHost
{
	public static partial class Scenes
	{
		private static void RegisterTeams()
		{
			EngineHost.RegisterScene("TeamInfoPopup", BuildTeamInfoPopup);
			EngineHost.RegisterScene("EditTeamPopup", BuildEditTeamPopup);
			EngineHost.RegisterScene("BrowseLogoPopup", BuildBrowseLogoPopup);
			EngineHost.RegisterScene("RequestCardsPopup", BuildRequestCardsPopup);
			EngineHost.RegisterScene("TeamMemberInfoPopup", BuildTeamMemberInfoPopup);
			EngineHost.RegisterAsset("UI/TeamEntry", BuildTeamEntry);
			EngineHost.RegisterAsset("UI/TeamMemberEntry", BuildTeamMemberEntry);
			EngineHost.RegisterAsset("UI/TeamChatEntry", BuildTeamChatEntry);
			EngineHost.RegisterAsset("UI/TeamLogoEntry", BuildTeamLogoEntry);
			EngineHost.RegisterAsset("UI/CardRequestSlot", BuildCardRequestSlot);
			EngineHost.RegisterAsset("UI/PlayerStatsLine", BuildPlayerStatsLine);
		}

		/// <summary>
		/// The teams page of the PvP hub's scroller, first of its pages: the info panel (locked,
		/// loading, not available), the enrolment tabs (suggested teams, search, create) for a
		/// player without a team, and the player's team (name, members, chat and card requests).
		/// The pages are laid side by side again with it.
		/// </summary>
		private static void TeamsPage(RectTransform content)
		{
			GameObject page = Child(content.gameObject, "TeamsView");
			// Moved to index 0 before the layout below, which places pages in child order.
			page.transform.SetAsFirstSibling();
			// The content is as wide as its pages side by side, 1080 each, and 1920 high; with
			// three pages it is 3240 wide.
			content.sizeDelta = new Vector2(1080f * content.childCount, 1920f);
			for (int i = 0; i < content.childCount; i++)
			{
				// Pages are centred on the content's middle: with three pages x is -1080, 0 and
				// 1080; with four it is -1620, -540, 540 and 1620. This runs after
				// SetAsFirstSibling, so the teams page takes the leftmost slot.
				content.GetChild(i).localPosition = new Vector3(1080f * (i - (content.childCount - 1) / 2f), 0f, 0f);
			}
			TeamsView view = page.AddComponent<TeamsView>();
			view.visibleTarget = page.transform;
			view.infoObj = Child(page, "Info");
			view.infoText = Child<DragonFireText>(view.infoObj, "InfoText");

			view.teamEnrollViewObj = Child(page, "TeamEnroll");
			TeamEnrollView enroll = view.teamEnrollViewObj.AddComponent<TeamEnrollView>();
			enroll.suggestedButton = Tab(enroll.gameObject, "SuggestedTab", enroll.ButtonSuggestedTeamsView);
			enroll.searchButton = Tab(enroll.gameObject, "SearchTab", enroll.ButtonSearchTeamsView);
			enroll.createButton = Tab(enroll.gameObject, "CreateTab", enroll.ButtonCreateTeamView);
			TeamSuggestedView suggested = Child<TeamSuggestedView>(enroll.gameObject, "SuggestedTeams");
			suggested.teamsView = view;
			// The suggested list is limited to 20 teams.
			suggested.suggestedTeamsLimit = 20;
			suggested.suggestedTeamsList = TeamList(suggested.gameObject, "SuggestedList", "UI/TeamEntry");
			enroll.suggestedTeamsView = suggested.gameObject;
			enroll.searchTeamsView = Child(enroll.gameObject, "SearchTeams");
			// Here the list sits on the SearchTeams object itself rather than on a child, so the
			// ScrollRect shares the object with TeamSearchView.
			AddList(enroll.searchTeamsView, "UI/TeamEntry");
			TeamSearchView search = enroll.searchTeamsView.AddComponent<TeamSearchView>();
			search.searchTeamName = Child<InputField>(search.gameObject, "SearchTeamName");
			GameButton(search.gameObject, "SearchButton", search.SearchTeamsButton);
			GameButton(search.gameObject, "AdvancedSearchButton", search.ShowAdvancedButton);
			search.advancedSearchObj = Child(search.gameObject, "AdvancedSearch");
			// Team size runs 1 to 50, with the minimum starting at 1 and the maximum at 50, so the
			// default search spans every size. Trophies run 0 to 50000, starting at 0.
			search.minTeamSizeLimit = Selector(search.advancedSearchObj, "MinTeamSize", RangeSelector.SelectorType.Integer, 1f, 50f, 1f);
			search.maxTeamSizeLimit = Selector(search.advancedSearchObj, "MaxTeamSize", RangeSelector.SelectorType.Integer, 1f, 50f, 50f);
			search.minTrophiesLimit = Selector(search.advancedSearchObj, "MinTrophies", RangeSelector.SelectorType.Integer, 0f, 50000f, 0f);
			// The two size pickers are linked both ways: the minimum takes the maximum as its
			// upper one, and the maximum takes the minimum as its lower one.
			search.minTeamSizeLimit.linkedUpperSelector = search.maxTeamSizeLimit;
			search.maxTeamSizeLimit.linkedLowerSelector = search.minTeamSizeLimit;
			search.teamsIcanJoin = Child<ToggleOnOff>(search.advancedSearchObj, "TeamsICanJoin");
			search.teamsIcanJoin.defaultValue = true;
			// The buttons are cross-wired: onObj calls ButtonOff and offObj calls ButtonOn, so
			// pressing the button of one state switches to the other.
			search.teamsIcanJoin.onObj = GameButton(search.teamsIcanJoin.gameObject, "JoinableOnlyButton", search.teamsIcanJoin.ButtonOff).gameObject;
			search.teamsIcanJoin.offObj = GameButton(search.teamsIcanJoin.gameObject, "AnyTeamButton", search.teamsIcanJoin.ButtonOn).gameObject;
			GameButton(search.advancedSearchObj, "CloseAdvancedButton", search.CloseAdvancedButton);
			// The same form as the edit popup's, built with editing false; the edit popup builds
			// it with true.
			enroll.createTeamView = TeamForm(enroll.gameObject, "CreateTeam", false).gameObject;

			view.inTeamViewObj = Child(page, "InTeam");
			InTeamView inTeam = view.inTeamViewObj.AddComponent<InTeamView>();
			inTeam.viewInitTarget = page.transform;
			inTeam.teamsView = view;
			inTeam.teamNameText = Child<DragonFireText>(inTeam.gameObject, "TeamName");
			inTeam.teamMemberList = TeamList(inTeam.gameObject, "MemberList", "UI/TeamMemberEntry");
			// No avatar slots: the array is empty, so anything looping over it does nothing.
			inTeam.avatars = new MemberAvatar[0];
			GameButton(inTeam.gameObject, "TeamInfoButton", inTeam.ShowTeamInfoButton);
			TeamChat chat = Child<TeamChat>(inTeam.gameObject, "Chat");
			chat.teamsView = view;
			chat.chatList = TeamList(chat.gameObject, "ChatList", "UI/TeamChatEntry");
			chat.debugInputField = Child<InputField>(chat.gameObject, "DebugInput");
			chat.chatButton = GameButton(chat.gameObject, "WriteMessageButton", chat.WriteChatMessageButton).gameObject;
			chat.requestCardsButton = GameButton(chat.gameObject, "RequestCardsButton", chat.DonateCardsButton).gameObject;
		}

		private static GameObject Tab(GameObject parent, string name, UnityAction onClick)
		{
			GameObject tab = Button(parent, name, onClick).gameObject;
			tab.AddComponent<LayoutElement>();
			return tab;
		}

		/// <summary>
		/// A scroll list whose rows are copies of the entry prefab, with its loading sign and its
		/// error text.
		/// </summary>
		private static ScrollList TeamList(GameObject parent, string name, string entry)
		{
			return AddList(Child(parent, name), entry);
		}

		private static ScrollList AddList(GameObject go, string entry)
		{
			ScrollRect scroll = go.AddComponent<ScrollRect>();
			// The list object is its own viewport. Rows go under Rows, which is both the scrolled
			// content and the members object.
			scroll.viewport = (RectTransform)go.transform;
			scroll.content = (RectTransform)Child(go, "Rows").transform;
			scroll.horizontal = false;
			ScrollList list = go.AddComponent<ScrollList>();
			list.membersObject = scroll.content.gameObject;
			list.errorTextObject = Child<DragonFireText>(go, "ErrorText");
			list.loadingObject = Child(go, "Loading");
			// The path is one of the keys registered in RegisterTeams. Resources.Load gives null
			// for a path nothing answers to, and GetComponent on that null throws.
			list.listEntryObj = Resources.Load<GameObject>(entry).GetComponent<ScrollListEntry>();
			return list;
		}

		/// <summary>
		/// A value picker whose back and forward arrows step it while pressed.
		/// </summary>
		private static RangeSelector Selector(GameObject parent, string name, RangeSelector.SelectorType type, float min, float max, float value, params string[] options)
		{
			RangeSelector selector = Child<RangeSelector>(parent, name);
			selector.type = type;
			selector.minValue = min;
			selector.maxValue = max;
			selector.defaultValue = value;
			// Every picker steps by 1.
			selector.defaultIncease = 1f;
			// Integer pickers pass no options and get an empty list.
			selector.textOptions = new List<string>(options);
			selector.textEntry = Child<DragonFireText>(selector.gameObject, "Value");
			// Arrow names carry the picker's name, such as TeamTypeBack and TeamTypeForward, so
			// pickers sharing a parent do not clash.
			selector.backButton = Arrow(selector.gameObject, name + "Back", selector.OnBackwardsPressed, selector.OnBackwardsReleased);
			selector.forwardButton = Arrow(selector.gameObject, name + "Forward", selector.OnForwardPressed, selector.OnForwardReleased);
			return selector;
		}

		private static Image Arrow(GameObject parent, string name, UnityAction down, UnityAction up)
		{
			Image image = Child<Image>(parent, name);
			EventTrigger trigger = image.gameObject.AddComponent<EventTrigger>();
			// Press starts the step and release stops it, so holding an arrow keeps stepping.
			foreach (KeyValuePair<EventTriggerType, UnityAction> call in new Dictionary<EventTriggerType, UnityAction> { { EventTriggerType.PointerDown, down }, { EventTriggerType.PointerUp, up } })
			{
				EventTrigger.Entry entry = new EventTrigger.Entry { eventID = call.Key };
				// Each foreach pass has its own call variable, so each entry's lambda keeps its
				// own action. The event data is dropped.
				entry.callback.AddListener(data => call.Value());
				trigger.triggers.Add(entry);
			}
			return image;
		}

		/// <summary>
		/// The team's form, to create a team or, in the edit popup, to change it: logo, name,
		/// description, type and level required.
		/// </summary>
		private static TeamCreateEditView TeamForm(GameObject parent, string name, bool editing)
		{
			TeamCreateEditView form = Child<TeamCreateEditView>(parent, name);
			form.isEditingTeam = editing;
			form.teamLogo = Child<Image>(form.gameObject, "TeamLogo");
			GameButton(form.gameObject, "SelectLogoButton", form.SelectTeamLogoButton);
			form.teamName = Child<InputField>(form.gameObject, "TeamName");
			form.teamDescription = Child<InputField>(form.gameObject, "TeamDescription");
			// The range 0 to 2 matches the three options given, starting at the first; adding a
			// type needs both a new option and a higher maximum.
			form.teamType = Selector(form.gameObject, "TeamType", RangeSelector.SelectorType.String, 0f, 2f, 0f, "DF_TEAMS_TYPE_OPEN", "DF_TEAMS_TYPE_MODERATED", "DF_TEAMS_TYPE_CLOSED");
			form.levelRequired = Selector(form.gameObject, "LevelRequired", RangeSelector.SelectorType.Integer, 1f, 50f, 1f);
			form.setupPrice = Child<DragonFireText>(form.gameObject, "SetupPrice");
			form.buttonCreate = GameButton(form.gameObject, "CreateTeamButton", form.CreateTeamButton).gameObject;
			// Both buttons call CreateTeamButton; only isEditingTeam differs between the create
			// form and the edit form.
			form.buttonEdit = GameButton(form.gameObject, "SaveTeamButton", form.CreateTeamButton).gameObject;
			return form;
		}

		/// <summary>
		/// A team: logo, name, description, trophies, type, level required, donations, members,
		/// and the buttons to join it, edit it (officers and up) or leave it.
		/// </summary>
		private static void BuildTeamInfoPopup()
		{
			TeamInfoPopup popup = Popup<TeamInfoPopup>("TeamInfoPopup");
			GameObject go = popup.gameObject;
			popup.teamLogo = Child<Image>(go, "TeamLogo");
			popup.teamNameText = Child<DragonFireText>(go, "TeamName");
			popup.descriptionText = Child<DragonFireText>(go, "Description");
			popup.trophiesText = Child<DragonFireText>(go, "Trophies");
			popup.typeText = Child<DragonFireText>(go, "TeamType");
			popup.minLevelText = Child<DragonFireText>(go, "MinLevel");
			popup.donationsText = Child<DragonFireText>(go, "Donations");
			popup.teamMembersCount = Child<DragonFireText>(go, "MembersCount");
			popup.teamMemberList = TeamList(go, "MemberList", "UI/TeamMemberEntry");
			popup.buttonJoin = GameButton(go, "JoinTeamButton", popup.JoinTeamButton).gameObject;
			popup.buttonEdit = GameButton(go, "EditTeamButton", popup.EditTeamButton).gameObject;
			popup.buttonLeave = GameButton(go, "LeaveTeamButton", popup.LeaveTeamButton).gameObject;
			// Empty here too, as on the teams page.
			popup.avatars = new MemberAvatar[0];
			GameButton(go, "CloseTeamInfoButton", popup.Pop);
		}

		private static void BuildEditTeamPopup()
		{
			EditTeamPopup popup = Popup<EditTeamPopup>("EditTeamPopup");
			popup.viewObj = TeamForm(popup.gameObject, "EditTeam", true);
			GameButton(popup.gameObject, "CloseEditTeamButton", popup.Pop);
		}

		private static void BuildBrowseLogoPopup()
		{
			BrowseLogoPopup popup = Popup<BrowseLogoPopup>("BrowseLogoPopup");
			popup.titleText = Child<DragonFireText>(popup.gameObject, "Title");
			popup.logoScrollerList = TeamList(popup.gameObject, "Logos", "UI/TeamLogoEntry");
			GameButton(popup.gameObject, "CloseLogosButton", popup.Pop);
		}

		/// <summary>
		/// The player's cards that can be asked for, each in a slot a touch picks.
		/// </summary>
		private static void BuildRequestCardsPopup()
		{
			RequestCardsPopup popup = Popup<RequestCardsPopup>("RequestCardsPopup");
			popup.gameObject.AddComponent<AsynchronousCardLoader>();
			popup.titleText = Child<DragonFireText>(popup.gameObject, "Title");
			popup.stickerCardList = Child(popup.gameObject, "Stickers");
			popup.cardList = Child(popup.gameObject, "Cards");
			// Loads the slot prefab under the path registered in RegisterTeams; a null load makes
			// GetComponent throw.
			popup.cardRequestItem = Resources.Load<GameObject>("UI/CardRequestSlot").GetComponent<CardRequestSlot>();
			GameButton(popup.gameObject, "CloseRequestCardsButton", popup.Pop);
		}

		private static void BuildTeamMemberInfoPopup()
		{
			TeamMemberInfoPopup popup = Popup<TeamMemberInfoPopup>("TeamMemberInfoPopup");
			GameObject go = popup.gameObject;
			popup.playerName = Child<DragonFireText>(go, "PlayerName");
			popup.playerLevel = Child<DragonFireText>(go, "PlayerLevel");
			popup.playerPvpRank = Child<DragonFireText>(go, "PlayerPvpRank");
			popup.teamName = Child<DragonFireText>(go, "TeamName");
			popup.teamRank = Child<DragonFireText>(go, "TeamRank");
			popup.teamLogo = Child<Image>(go, "TeamLogo");
			popup.playerAvatar = Child<MemberAvatar>(go, "PlayerAvatar");
			popup.playerAvatar.loadingObject = Child(popup.playerAvatar.gameObject, "Loading");
			popup.playerAvatar.characterContainer = AvatarHero<AsyncPVPHero>(popup.playerAvatar.gameObject, "Hero");
			popup.playerStatsList = TeamList(go, "Statistics", "UI/PlayerStatsLine");
			popup.promoteButtonObj = GameButton(go, "PromoteButton", popup.PromoteButton).gameObject;
			popup.demoteButtonObj = GameButton(go, "DemoteButton", popup.DemoteButton).gameObject;
			popup.kickButtonObj = GameButton(go, "KickButton", popup.KickButton).gameObject;
			popup.teamInfoButton = GameButton(go, "OpenTeamInfoButton", popup.OpenTeamInfoButton).gameObject;
			GameButton(go, "CloseMemberInfoButton", popup.Pop);
		}

		private static GameObject BuildTeamEntry()
		{
			GameObject go = Row<TeamEntry>("TeamEntry", "ShowTeamInfo");
			TeamEntry entry = go.GetComponent<TeamEntry>();
			entry.teamLogo = Child<Image>(go, "TeamLogo");
			entry.teamName = Child<DragonFireText>(go, "TeamName");
			entry.teamMembers = Child<DragonFireText>(go, "TeamMembers");
			entry.trophiesCount = Child<DragonFireText>(go, "Trophies");
			return go;
		}

		private static GameObject BuildTeamMemberEntry()
		{
			GameObject go = Row<TeamMemberEntry>("TeamMemberEntry", "ShowPlayerInfo");
			TeamMemberEntry entry = go.GetComponent<TeamMemberEntry>();
			entry.listPosition = Child<DragonFireText>(go, "ListPosition");
			entry.listPositionImage = Child<Image>(go, "ListPositionImage");
			entry.playerName = Child<DragonFireText>(go, "PlayerName");
			entry.teamRankText = Child<DragonFireText>(go, "TeamRank");
			entry.levelText = Child<DragonFireText>(go, "Level");
			entry.pvpRank = Child<DragonFireText>(go, "PvpRank");
			entry.donationsText = Child<DragonFireText>(go, "Donations");
			return go;
		}

		/// <summary>
		/// A chat row: a member's message, or a card request that others can donate to.
		/// </summary>
		private static GameObject BuildTeamChatEntry()
		{
			// Created with a RectTransform in place of a Transform, so it is a UI element from the
			// start.
			GameObject go = new GameObject("TeamChatEntry", typeof(RectTransform));
			ChatEntry entry = go.AddComponent<ChatEntry>();
			entry.chatMessage = Child<ChatMessage>(go, "ChatMessage");
			entry.chatMessage.playerName = Child<DragonFireText>(entry.chatMessage.gameObject, "PlayerName");
			entry.chatMessage.dateText = Child<DragonFireText>(entry.chatMessage.gameObject, "Date");
			entry.chatMessage.message = Child<DragonFireText>(entry.chatMessage.gameObject, "Message");
			entry.donateMessage = Child<DonateMessage>(go, "DonateMessage");
			GameObject donate = entry.donateMessage.gameObject;
			donate.AddComponent<AsynchronousCardLoader>();
			entry.donateMessage.title = Child<DragonFireText>(donate, "Title");
			entry.donateMessage.cardImage = Child<Image>(donate, "CardImage");
			entry.donateMessage.progressFillImage = Child<Image>(donate, "Progress");
			entry.donateMessage.progressText = Child<DragonFireText>(donate, "ProgressText");
			entry.donateMessage.youHaveText = Child<DragonFireText>(donate, "YouHave");
			entry.donateMessage.donateButton = Child(donate, "DonateButton");
			// The donate button is a plain child that gets its Image and Button here, and its
			// click goes to DonateCards on the message.
			EntryButton(entry.donateMessage.donateButton, entry.donateMessage, "DonateCards");
			return go;
		}

		private static GameObject BuildTeamLogoEntry()
		{
			return Row<LogoBrowserEntry>("TeamLogoEntry", "SelectLogo");
		}

		private static GameObject BuildCardRequestSlot()
		{
			GameObject go = new GameObject("CardRequestSlot", typeof(RectTransform));
			CardRequestSlot slot = go.AddComponent<CardRequestSlot>();
			slot.slot = (RectTransform)Child<Image>(go, "CardSlot").transform;
			slot.cardContainer = (RectTransform)Child(slot.slot.gameObject, "Card").transform;
			// The card holder is fixed at 200 by 300, a 2 to 3 ratio.
			slot.cardContainer.sizeDelta = new Vector2(200f, 300f);
			return go;
		}

		private static GameObject BuildPlayerStatsLine()
		{
			GameObject go = new GameObject("PlayerStatsLine", typeof(RectTransform));
			PlayerStatsLine line = go.AddComponent<PlayerStatsLine>();
			line.statsName = Child<DragonFireText>(go, "Name");
			line.statsValue = Child<DragonFireText>(go, "Value");
			return go;
		}

		/// <summary>
		/// A list row that a touch sends the given call to, as its button's inspector call does.
		/// </summary>
		private static GameObject Row<T>(string name, string call) where T : ScrollListEntry
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			// The entry component is the call's target, so each copy of the row calls its own
			// entry.
			EntryButton(go, go.AddComponent<T>(), call);
			return go;
		}

		private static void EntryButton(GameObject go, MonoBehaviour target, string call)
		{
			// The Image gives the object a graphic that the raycaster can hit; without one, the
			// Button would never get a click.
			go.AddComponent<Image>();
			go.AddComponent<Button>().onClick.AddPersistentListener(target, call);
		}
	}
}
