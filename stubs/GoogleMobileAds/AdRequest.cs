// Stand-in for the AdMob Unity plugin's (3.x) AdRequest and its Builder, plain: holds the targeting the game sets.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public HashSet<string> Keywords { get; private set; }
        public List<string> TestDevices { get; private set; }
        public Gender? Gender { get; private set; }
        public DateTime? Birthday { get; private set; }
        public bool? TagForChildDirectedTreatment { get; private set; }

        private AdRequest(Builder builder)
        {
            // Keywords and TestDevices always start empty in this stub, because its Builder has no
            // way to add any; the plugin's AdRequest copies in the keywords and test devices its
            // Builder collected.
            Keywords = new HashSet<string>();
            TestDevices = new List<string>();
            Gender = builder.gender;
            Birthday = builder.birthday;
            TagForChildDirectedTreatment = builder.childDirected;
        }

        public class Builder
        {
            internal Gender? gender;
            internal DateTime? birthday;
            internal bool? childDirected;

            public Builder SetGender(Gender gender)
            {
                this.gender = gender;
                return this;
            }

            public Builder SetBirthday(DateTime birthday)
            {
                this.birthday = birthday;
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                childDirected = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(this);
            }
        }
    }
}
