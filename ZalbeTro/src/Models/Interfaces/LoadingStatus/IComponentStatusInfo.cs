/*
 * Holds one component's status title, status text, color and messages.
 */
namespace ZalbeTro.Models.Interfaces.LoadingStatus;

public interface IComponentStatusInfo
{
    string Title { get; set; }

    string Status { get; set; }

    string Color { get; set; }

    string[] Messages { get; set; }
}
