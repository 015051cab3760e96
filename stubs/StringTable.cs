// Stand-in for the string store that the program hides from readers. It holds none of the
// hidden strings and decodes nothing: each GetStringN gives ";N" (read as a comment where a string
// ends up in source text) and one " {k}" slot for each argument its callers format into it.
// GetString4 is the empty string and 509 to 511 the local-label marks, as Driver.cs spells them.
// The option names 485, 487 and 488 give "-N": ParseCommandLine compares only arguments that
// start with '-', so the stand-in puts that '-' before the number.
namespace StringStore
{
    public static class StringTable
    {
        public static string GetString0() { return ";0"; }
        public static string GetString1() { return ";1"; }
        public static string GetString2() { return ";2"; }
        public static string GetString3() { return ";3"; }
        public static string GetString4() { return ""; }
        public static string GetString5() { return ";5"; }
        public static string GetString6() { return ";6"; }
        public static string GetString7() { return ";7"; }
        public static string GetString8() { return ";8"; }
        public static string GetString9() { return ";9"; }
        public static string GetString426() { return ";426"; }
        public static string GetString427() { return ";427 {0} {1} {2} {3} {4}"; }
        public static string GetString428() { return ";428 {0} {1} {2}"; }
        public static string GetString429() { return ";429 {0} {1} {2}"; }
        public static string GetString430() { return ";430"; }
        public static string GetString431() { return ";431"; }
        public static string GetString432() { return ";432"; }
        public static string GetString433() { return ";433"; }
        public static string GetString434() { return ";434"; }
        public static string GetString435() { return ";435"; }
        public static string GetString436() { return ";436"; }
        public static string GetString437() { return ";437"; }
        public static string GetString438() { return ";438"; }
        public static string GetString439() { return ";439"; }
        public static string GetString440() { return ";440"; }
        public static string GetString441() { return ";441"; }
        public static string GetString442() { return ";442"; }
        public static string GetString443() { return ";443"; }
        public static string GetString444() { return ";444"; }
        public static string GetString445() { return ";445"; }
        public static string GetString446() { return ";446"; }
        public static string GetString447() { return ";447"; }
        public static string GetString448() { return ";448"; }
        public static string GetString449() { return ";449"; }
        public static string GetString450() { return ";450"; }
        public static string GetString451() { return ";451 {0} {1} {2}"; }
        public static string GetString452() { return ";452 {0} {1} {2}"; }
        public static string GetString453() { return ";453 {0} {1} {2}"; }
        public static string GetString454() { return ";454"; }
        public static string GetString455() { return ";455"; }
        public static string GetString456() { return ";456"; }
        public static string GetString457() { return ";457"; }
        public static string GetString458() { return ";458"; }
        public static string GetString459() { return ";459"; }
        public static string GetString460() { return ";460"; }
        public static string GetString461() { return ";461"; }
        public static string GetString462() { return ";462"; }
        public static string GetString463() { return ";463"; }
        public static string GetString464() { return ";464"; }
        public static string GetString465() { return ";465"; }
        public static string GetString466() { return ";466"; }
        public static string GetString467() { return ";467"; }
        public static string GetString468() { return ";468"; }
        public static string GetString469() { return ";469"; }
        public static string GetString470() { return ";470"; }
        public static string GetString471() { return ";471"; }
        public static string GetString472() { return ";472"; }
        public static string GetString473() { return ";473"; }
        public static string GetString474() { return ";474"; }
        public static string GetString475() { return ";475"; }
        public static string GetString476() { return ";476"; }
        public static string GetString477() { return ";477"; }
        public static string GetString478() { return ";478"; }
        public static string GetString479() { return ";479"; }
        public static string GetString480() { return ";480"; }
        public static string GetString481() { return ";481 {0} {1}"; }
        public static string GetString482() { return ";482"; }
        public static string GetString483() { return ";483"; }
        public static string GetString484() { return ";484"; }
        public static string GetString485() { return "-485"; }
        public static string GetString487() { return "-487"; }
        public static string GetString488() { return "-488"; }
        public static string GetString489() { return ";489"; }
        public static string GetString490() { return ";490"; }
        public static string GetString491() { return ";491"; }
        public static string GetString492() { return ";492"; }
        public static string GetString493() { return ";493"; }
        public static string GetString494() { return ";494"; }
        public static string GetString495() { return ";495"; }
        public static string GetString496() { return ";496"; }
        public static string GetString497() { return ";497"; }
        public static string GetString498() { return ";498"; }
        public static string GetString499() { return ";499"; }
        public static string GetString500() { return ";500"; }
        public static string GetString501() { return ";501"; }
        public static string GetString502() { return ";502"; }
        public static string GetString503() { return ";503 {0} {1} {2}"; }
        public static string GetString504() { return ";504 {0}"; }
        public static string GetString505() { return ";505"; }
        public static string GetString506() { return ";506 {0}"; }
        public static string GetString507() { return ";507 {0}"; }
        public static string GetString508() { return ";508"; }
        public static string GetString509() { return "@"; }
        public static string GetString510() { return "."; }
        public static string GetString511() { return "!"; }
        public static string GetString512() { return ";512 {0} {1} {2}"; }
        public static string GetString513() { return ";513"; }
        public static string GetString514() { return ";514"; }
        public static string GetString515() { return ";515 {0} {1} {2}"; }
        public static string GetString516() { return ";516"; }
        public static string GetString517() { return ";517"; }
        public static string GetString518() { return ";518 {0} {1} {2} {3}"; }
        public static string GetString529() { return ";529"; }
        public static string GetString568() { return ";568"; }
        public static string GetString569() { return ";569"; }
        public static string GetString570() { return ";570"; }
        public static string GetString571() { return ";571"; }
        public static string GetString572() { return ";572"; }
        public static string GetString573() { return ";573"; }
        public static string GetString574() { return ";574"; }
        public static string GetString575() { return ";575"; }
        public static string GetString576() { return ";576"; }
        public static string GetString577() { return ";577"; }
        public static string GetString578() { return ";578"; }
        public static string GetString579() { return ";579"; }
        public static string GetString580() { return ";580"; }
        public static string GetString581() { return ";581"; }
        public static string GetString582() { return ";582"; }
        public static string GetString583() { return ";583"; }
        public static string GetString584() { return ";584"; }
        public static string GetString585() { return ";585"; }
        public static string GetString586() { return ";586"; }
        public static string GetString587() { return ";587"; }
        public static string GetString588() { return ";588"; }
        public static string GetString589() { return ";589"; }
        public static string GetString590() { return ";590"; }
        public static string GetString591() { return ";591"; }
        public static string GetString592() { return ";592"; }
        public static string GetString593() { return ";593"; }
        public static string GetString594() { return ";594"; }
        public static string GetString595() { return ";595"; }
        public static string GetString596() { return ";596"; }
        public static string GetString597() { return ";597"; }
        public static string GetString598() { return ";598"; }
        public static string GetString599() { return ";599"; }
        public static string GetString600() { return ";600"; }
        public static string GetString601() { return ";601"; }
        public static string GetString602() { return ";602"; }
        public static string GetString603() { return ";603"; }
        public static string GetString604() { return ";604"; }
        public static string GetString605() { return ";605"; }
        public static string GetString606() { return ";606"; }
        public static string GetString607() { return ";607"; }
        public static string GetString608() { return ";608 {0}"; }
    }
}
