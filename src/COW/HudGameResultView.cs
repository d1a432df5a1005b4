/*
 * Caches the widgets of a result screen: a container and three background objects. There is a
 * first-win block with two gold and exp label pairs, and a stats block. A level-up block holds a
 * portrait sprite and texture, a name, a progress bar, a level number and gold, and there are
 * three buttons. OnInit gets the UIItemReference on the holder once and fetches all 25 widgets by
 * string keys equal to their field names. It sets no visibility, so which background or block is
 * shown is not decided here.
 */
using SolneZa;

namespace COW
{
	public class HudGameResultView : UIBaseView
	{
		/// <summary>
		/// container is a UIWidget here, not a UIPanel as in several other views.
		/// </summary>
		public UIWidget container;
		public UnityEngine.GameObject deuce_bg;
		public UnityEngine.GameObject lose_bg;
		public UnityEngine.GameObject win_bg;
		public UnityEngine.GameObject firstWinContainer;
		/// <summary>
		/// The numbered pairs 1 and 2 are labels distinct from goldLabel and expLabel in the stats
		/// block.
		/// </summary>
		public UILabel goldLabel1;
		public UILabel expLabel1;
		public UILabel goldLabel2;
		public UILabel expLabel2;
		public UnityEngine.GameObject stats;
		public UILabel goldLabel;
		public UILabel expLabel;
		public UILabel limitText;
		public UnityEngine.GameObject levelUpContainer;
		public UITexture lvlupBg;
		/// <summary>
		/// Both a sprite and a texture are kept for the portrait, under separate keys.
		/// </summary>
		public UISprite SpritePortrait;
		public UITexture TexturePortrait;
		public UILabel playerName;
		public UIProgressBar lvlProgress;
		public UILabel lvlNumber;
		public UnityEngine.GameObject levelupGold;
		public UILabel lvlGold;
		public UIButton okBt;
		public UIButton moreBt;
		public UIButton backBt;


		protected override void OnInit(UnityEngine.Transform holder)
		{
			var reference = holder.GetComponent<UIItemReference>();
			container = reference.GetItem<UIWidget>("container");
			deuce_bg = reference.GetItem<UnityEngine.GameObject>("deuce_bg");
			lose_bg = reference.GetItem<UnityEngine.GameObject>("lose_bg");
			win_bg = reference.GetItem<UnityEngine.GameObject>("win_bg");
			firstWinContainer = reference.GetItem<UnityEngine.GameObject>("firstWinContainer");
			goldLabel1 = reference.GetItem<UILabel>("goldLabel1");
			expLabel1 = reference.GetItem<UILabel>("expLabel1");
			goldLabel2 = reference.GetItem<UILabel>("goldLabel2");
			expLabel2 = reference.GetItem<UILabel>("expLabel2");
			stats = reference.GetItem<UnityEngine.GameObject>("stats");
			goldLabel = reference.GetItem<UILabel>("goldLabel");
			expLabel = reference.GetItem<UILabel>("expLabel");
			limitText = reference.GetItem<UILabel>("limitText");
			levelUpContainer = reference.GetItem<UnityEngine.GameObject>("levelUpContainer");
			lvlupBg = reference.GetItem<UITexture>("lvlupBg");
			SpritePortrait = reference.GetItem<UISprite>("SpritePortrait");
			TexturePortrait = reference.GetItem<UITexture>("TexturePortrait");
			playerName = reference.GetItem<UILabel>("playerName");
			lvlProgress = reference.GetItem<UIProgressBar>("lvlProgress");
			lvlNumber = reference.GetItem<UILabel>("lvlNumber");
			levelupGold = reference.GetItem<UnityEngine.GameObject>("levelupGold");
			lvlGold = reference.GetItem<UILabel>("lvlGold");
			okBt = reference.GetItem<UIButton>("okBt");
			moreBt = reference.GetItem<UIButton>("moreBt");
			backBt = reference.GetItem<UIButton>("backBt");
		}
	}
}
