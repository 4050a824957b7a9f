/*
 * Argument types for match making: an abstract base with a protected constructor and four
 * subclasses, where only the single variant carries data, a stage id and a scenario id that both
 * default to zero.
 */
using UnityEngine;

namespace Belretec.MatchMaking {

    public abstract class MatchMakingArgument {
        protected MatchMakingArgument() { }
    }


    public class MatchMakingArgumentSingle : MatchMakingArgument {
        public long stageId = default(long);
        public long scenarioId = default(long);
    }


    public class MatchMakingArgumentMulti : MatchMakingArgument {
    }


    public class MatchMakingArgumentCreateRoom : MatchMakingArgument {

    }


    public class MatchMakingArgumentJoinRoom : MatchMakingArgument {

    }

} // namespace end
