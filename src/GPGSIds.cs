public static class GPGSIds {
    /// <summary>
    /// Because these are const, each value is compiled into any assembly that uses it, so changing
    /// one here also requires rebuilding those callers.
    /// </summary>
    public const string achievement_raw_talent_i = "ACHIEVEMENT_ID_RAW_TALENT_I";
    public const string achievement_observant_iii = "ACHIEVEMENT_ID_OBSERVANT_III";
    public const string achievement_nearing_deadline = "ACHIEVEMENT_ID_NEARING_DEADLINE";
    public const string achievement_raw_talent_iii = "ACHIEVEMENT_ID_RAW_TALENT_III";
    public const string achievement_collector_i = "ACHIEVEMENT_ID_COLLECTOR_I";
    public const string achievement_collector_iii = "ACHIEVEMENT_ID_COLLECTOR_III";
    public const string achievement_forensic_ii = "ACHIEVEMENT_ID_FORENSIC_II";
    public const string achievement_collector_ii = "ACHIEVEMENT_ID_COLLECTOR_II";
    public const string achievement_raw_talent_ii = "ACHIEVEMENT_ID_RAW_TALENT_II";
    public const string achievement_forensic_i = "ACHIEVEMENT_ID_FORENSIC_I";
    public const string achievement_observant_i = "ACHIEVEMENT_ID_OBSERVANT_I";
    public const string achievement_begin_the_investigation = "ACHIEVEMENT_ID_BEGIN_THE_INVESTIGATION";
    public const string achievement_forensic_iii = "ACHIEVEMENT_ID_FORENSIC_III";
    public const string achievement_observant_ii = "ACHIEVEMENT_ID_OBSERVANT_II";
}
