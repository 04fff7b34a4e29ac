namespace DaltaFen.ObveFen.Core.Protocol {
    public enum TtkNumber {
        /** Отсутствует */
        Ttk1 = 0x0000,

        /** Банковская сервисная карта */
        Ttk2 = 0x0001,

        /** Дисконтная карта TTK3 (протокол от 10.04.2008) */
        Ttk3 = 0x0002,
    }
}
