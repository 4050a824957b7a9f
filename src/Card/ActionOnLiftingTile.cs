/*
 * Gives the SimpleDemeanor base the ActionOnLiftingTile demeanor and a table that maps keys 1 and
 * 2 to the Stagger and Stumble poses of CaptainUnitBody.
 */
using System.Collections.Generic;
using Belretec.CharacterBody;
using Belretec.Island;

namespace Belretec.Card {
    public class ActionOnLiftingTile : SimpleDemeanor {
        static ActionOnLiftingTile() {
        }

        public ActionOnLiftingTile() {
        }

        public override Demeanor Demeanor {
            get {
                return Belretec.Card.Demeanor.ActionOnLiftingTile;
            }
        }

        static Dictionary<int, SimpleDemeanorParameter> parameters;
        protected override Dictionary<int, SimpleDemeanorParameter> Parameters {
            get {
                // The table is static, so it is built on the first read and then shared by every
                // instance.
                if (parameters == null) {
                    var p = new Dictionary<int, SimpleDemeanorParameter>();

                    p.Add(1, new SimpleDemeanorParameter(
                        CaptainUnitBody.Pose.Stagger));

                    p.Add(2, new SimpleDemeanorParameter(
                        CaptainUnitBody.Pose.Stumble));

                    parameters = p;
                }
                return parameters;
            }
        }

    }
}
