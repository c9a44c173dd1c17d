namespace ElviNia.Dto;

/// <summary>Die Hülle jeder Proxmox-VE-Antwort: <c>{"data": ...}</c>.</summary>
public class ProxmoxApiResponse<T>
{
    public T Data { get; set; }
}

/// <summary>Antwort von POST /access/ticket.</summary>
public class ProxmoxLoginTicket
{
    public string Ticket { get; set; }

    public string CsrfPreventionToken { get; set; }
}

/// <summary>Antwort von POST /nodes/{node}/{type}/{vmid}/vncproxy.</summary>
public class ProxmoxVncTicket
{
    public string Ticket { get; set; }

    public string CsrfPreventionToken { get; set; }
}
