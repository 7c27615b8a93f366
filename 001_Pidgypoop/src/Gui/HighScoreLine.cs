/*
 * Displays one high-score row as a sprite with five child text boxes for place, name, score,
 * distance and sights. Each setter stores its value and updates the box only once the box has been
 * found. Initialize looks the boxes up by child name and writes all stored values, so whichever
 * runs first, the boxes end up showing the latest values with the same formatting.
 */
using DDW.Display;
using DDW.V2D;
using Microsoft.Xna.Framework.Graphics;
using V2DRuntime.Components;

namespace Alretra.Pidgypoop.Gui
{
	public class HighScoreLine : Sprite
	{
		public HighScoreLine(Texture2D texture, V2DInstance inst)
			: base(texture, inst)
		{
		}

		public static V2DInstanceDef Prototype;

		private TextBox txtPlace;
		private int place;

		private TextBox txtName;
		private string name;

		private TextBox txtScore;
		private int score;

		private TextBox txtDist;
		private int dist;

		private TextBox txtSights;
		private int sights;

		public int Place
		{
			get { return place; }
			set
			{
				place = value;

				if (txtPlace != null)
					txtPlace.Text = place.ToString();
			}
		}
		public string Name
		{
			get { return name; }
			set
			{
				name = value;

				if (txtName != null)
					txtName.Text = name;
			}
		}
		public int Score
		{
			get { return score; }
			set
			{
				score = value;

				// The ",0" format groups thousands with the current culture's separator, so
				// 1234567 shows as 1,234,567 under en-US.
				if (txtScore != null)
					txtScore.Text = score.ToString(",0");
			}
		}
		public int Distance
		{
			get { return dist; }
			set
			{
				dist = value;

				// The raw distance is scaled by 0.00006 and shown with one decimal and a " km"
				// suffix, so 50000 becomes "3.0 km".
				if (txtDist != null) 
					txtDist.Text = (dist * .00006f).ToString("0.0 km");
			}
		}
		public int Sight
		{
			get { return sights; }
			set
			{
				sights = value;

				if(txtSights != null)
					txtSights.Text = sights.ToString();
			}
		}

		/// <summary>
		/// The lookups must come before the writes below, since values set before this point live
		/// only in the backing fields.
		/// </summary>
		public override void Initialize()
		{

			txtPlace = (TextBox)GetChildByName("txt_place");
			txtName = (TextBox)GetChildByName("txt_name");
			txtScore = (TextBox)GetChildByName("txt_score");
			txtDist = (TextBox)GetChildByName("txt_distance");
			txtSights = (TextBox)GetChildByName("txt_sights");

			txtPlace.Text = place.ToString();
			txtName.Text = name;
			txtScore.Text = score.ToString(",0");
			txtDist.Text = (dist * .00006f).ToString("0.0 km");
			txtSights.Text = sights.ToString();

			base.Initialize();
		}

		public override string ToString()
		{
			return base.ToString();
		}

		public override void Draw(SpriteBatch batch)
		{
			base.Draw(batch);
		}
	}
}
