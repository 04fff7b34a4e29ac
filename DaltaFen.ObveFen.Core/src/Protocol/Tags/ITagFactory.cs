namespace DaltaFen.ObveFen.Core.Protocol.Tags {
    /** Интерфейс фабрики тегов. */
    public interface ITagFactory {
        /** Создать тег. */
        Tag CreateCastomTag(Tag tag);

        /** Проверить тэг на содержание. */
        bool IsContainTag(TagNumber tagNumber);
    }
}
