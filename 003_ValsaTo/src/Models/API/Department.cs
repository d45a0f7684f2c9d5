/*
 * JSON department entry; the provider reads only DepartmentId from the first entry.
 */
namespace ValsaTo.Models.API;

public class Department {
    public string ChartSharingGroupId { get; set; }
    public string DepartmentId { get; set; }
}
