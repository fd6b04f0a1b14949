namespace CustomerApi.Shared.Enums;

/// <summary>
/// Which token action a record carries, one value per action record. Unset is zero, the default when
/// no kind was assigned.
/// </summary>
public enum TokenActionKind
{
    Unset = 0,
    CustomerCommunicationReceived = 1,
    CustomerMedicationReminderDue = 2
}
