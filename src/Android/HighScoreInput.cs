/*
 * Dialog-themed activity where the player enters a name for a finished score. OnCreate wires the
 * views and restores the saved name and location choice from CCUserDefault. OnResume reads the
 * score from the intent and shows total score, level score and jump effectivity. The Ready button
 * saves the settings, optionally fetches the location, records and saves the score, switches the
 * level to its high-score layer, then starts MainActivity and finishes. The back button does
 * nothing, so Ready is the way out.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using CocosSharp;

namespace FireFire
{
    [Activity(Label = "@string/str_EnterName", Theme = "@android:style/Theme.Dialog")]
    public class HighScoreInputActivity : Activity
    {
        /// <summary>
        /// GameController passes this code to StartActivityForResult.
        /// </summary>
        public const int RequestCode = 1414;
        /// <summary>
        /// The same key with "loc" appended stores the location checkbox.
        /// </summary>
        const string SETTING_USERNAME = "FireFire_Username";
        TextView tvScoreInfo;
        EditText tbUserName;
        CheckBox cbLocation;
        int CurrentScore;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.HighScoreInput);

            var btn = FindViewById<Button>(Resource.Id.btnInputNameReady);
            btn.Click += ReadyButton_Click;
            tvScoreInfo = FindViewById<TextView>(Resource.Id.tvScoreInfo);
            tbUserName = FindViewById<EditText>(Resource.Id.tbUserName);
            tbUserName.TextChanged += UserNameChanged;
            tbUserName.Text = LoadUserName();
            // Selecting the prefilled name lets the first keystroke replace it.
            tbUserName.SelectAll();
            cbLocation = FindViewById<CheckBox>(Resource.Id.cbLocation);
            cbLocation.Checked = LoadLocationChecked();
            GameSound.PlayBing(1);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Bundle b = this.Intent.GetBundleExtra("scoreBundle");
            CurrentScore = b.GetInt("score");
            tvScoreInfo.ClearComposingText();
            // Effectivity is 1 minus failed/total jumps. For example, 20 jumps with 5 failed gives
            // 0.75, shown as "75%". With zero jumps it shows 0% instead of dividing by zero.
            double eff = LM.I.GlobalStatistics.Jumps == 0 ? 0 : 1.0 - ((double)LM.I.GlobalStatistics.FailedJumps / LM.I.GlobalStatistics.Jumps);
            string LevelEffectiv = Math.Round(eff * 100,0) + "%";
            this.tvScoreInfo.Text = string.Format("Total score: {0}\r\nLevel score: {1}\r\nEffectivity: {2}", LM.I.GlobalStatistics.Points,
                LM.I.LevelStatistics.Points , LevelEffectiv); 
        }

        /// <summary>
        /// Left empty so the back key cannot dismiss the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        void UserNameChanged (object sender, Android.Text.TextChangedEventArgs e)
        {
            Console.WriteLine(tbUserName.Text);
        }

        void ReadyButton_Click (object sender, EventArgs e)
        {
            // The first check guards Trim against null, and the second rejects names made only of
            // whitespace.
            if (!string.IsNullOrEmpty(tbUserName.Text) && !string.IsNullOrEmpty(tbUserName.Text.Trim()))
            {
                SaveUserName(tbUserName.Text);
                // A location is fetched only when the box is ticked and HttpHelper.Location still
                // reports IsInitial.
                if (cbLocation.Checked && HttpHelper.Location.IsInitial)
                {
                    HttpHelper.Location = GameController.GetLocation();
                }
                // The untrimmed text is stored. LoadUserName trims it when it is read back next
                // time.
                HighScore.Instance.AddScore(tbUserName.Text, CurrentScore);
                HighScore.Instance.SaveLocalList();
                LevelManager.Instance.Level.ChangeToHighScoreLayer();
                SetResult(Result.Ok);
                // MainActivity uses SingleInstance launch mode, so the existing game activity is
                // brought back instead of a second one being created.
                Intent result = new Intent(this, typeof(MainActivity));  
                StartActivity(result);
                Finish();
            }
        }

        bool LoadLocationChecked()
        {
            return CCUserDefault.SharedUserDefault.GetBoolForKey(SETTING_USERNAME + "loc", false);
        }
       
        string LoadUserName()
        {
            // The localized name is the default when no name is stored. The result is then trimmed
            // and cut to 100 characters, and an empty result falls back to the localized name
            // again. For example, "  Anna  " becomes "Anna".
            string name = CCUserDefault.SharedUserDefault.GetStringForKey(SETTING_USERNAME, GetLocalizedUserName());
            if(name == null)
            {
                name = GetLocalizedUserName();
            }
            name = name.Trim();
            if(name.Length > 100)
            {
                name = name.Substring(0,100);
            }
            if(name.Length == 0)
            {
                name = GetLocalizedUserName();
            }
            return name;
        }

        void SaveUserName(string name)
        {
            // The checkbox value is set even when the name is empty, but Flush runs only when a
            // name is saved.
            CCUserDefault.SharedUserDefault.SetBoolForKey(SETTING_USERNAME + "loc", cbLocation.Checked);
            if(!string.IsNullOrEmpty(name))
            {
                CCUserDefault.SharedUserDefault.SetStringForKey(SETTING_USERNAME, name);
                CCUserDefault.SharedUserDefault.Flush();
            }
        }

        static string GetLocalizedUserName()
        {
            string defaultName = "New Player";
            try
            {
                // An unlisted region gives its two-letter code plus "-Player". Any exception while
                // reading the region yields "New Player".
                string countryISO = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                switch (countryISO)
                {
                    case "DE": return "Hans-Karl";
                    case "RU": return RandomRussionName();
                    case "GB": 
                    case "UK": return "William";
                    case "US": return "Bill";
                    case "FR": return "Jérôme";
                    case "ES": return "Don Juan";
                    case "CN": return "Li Qiong";
                    default: return countryISO + "-Player";
                }
            }
            catch { }
            return defaultName;              
        }

        static string RandomRussionName()
        {
            string[] RUS_NAMEN = { "Васёк", "Пожарник", "Крутой!", "Андраник", "Мазила", "Семён", "Суслик", "Борщ Блин", "Поддатый", "Санитарка", };
            // With 10 names, the bounds passed are 0 and 9.
            int RandIndex = CCRandom.GetRandomInt(0, RUS_NAMEN.Length - 1);
            return RUS_NAMEN[RandIndex];
        }
    }
}
