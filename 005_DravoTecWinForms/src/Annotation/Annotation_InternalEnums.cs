/*
 * Declares five internal enumerations whose members have only positional names. Each takes the
 * default int values counting up from zero, so every member's value equals the number in its name.
 */
namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// Thirty-six members, Slot0 to Slot35, so named values run from 0 through 35.
    /// </summary>
    internal enum SlotIndex
    {
        Slot0,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
        Slot7,
        Slot8,
        Slot9,
        Slot10,
        Slot11,
        Slot12,
        Slot13,
        Slot14,
        Slot15,
        Slot16,
        Slot17,
        Slot18,
        Slot19,
        Slot20,
        Slot21,
        Slot22,
        Slot23,
        Slot24,
        Slot25,
        Slot26,
        Slot27,
        Slot28,
        Slot29,
        Slot30,
        Slot31,
        Slot32,
        Slot33,
        Slot34,
        Slot35
    }

    /// <summary>
    /// Nine members, with values 0 through 8.
    /// </summary>
    internal enum StepKind
    {
        Step0,
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
        Step8
    }

    /// <summary>
    /// Fifteen members, Option0 to Option14, with values 0 through 14.
    /// </summary>
    internal enum Mode
    {
        Option0,
        Option1,
        Option2,
        Option3,
        Option4,
        Option5,
        Option6,
        Option7,
        Option8,
        Option9,
        Option10,
        Option11,
        Option12,
        Option13,
        Option14
    }

    /// <summary>
    /// Three members, with values 0 through 2.
    /// </summary>
    internal enum Level
    {
        Level0,
        Level1,
        Level2
    }

    /// <summary>
    /// Three members, with values 0 through 2. It is a separate type from Level, so the two do not
    /// convert to each other without a cast.
    /// </summary>
    internal enum Rank
    {
        Rank0,
        Rank1,
        Rank2
    }
}
