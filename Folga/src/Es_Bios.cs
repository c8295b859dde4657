/*
 * Fills the caller's dictionary with Spanish texts for the firmware-settings checks and their
 * step-by-step guides. These cover memory speed and channel layout, Resizable BAR, fTPM,
 * virtualization, Secure Boot and rebooting straight into the setup screen. Each line assigns
 * through the indexer, so a key already present is overwritten and the order of Add calls decides
 * which value survives. Many keys are whole paragraphs, while others are short fragments meant to
 * sit next to other text. A lookup matches only on the exact string, accents, punctuation and
 * surrounding spaces included.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Bios {
        public static void Add(Dictionary<string, string> d) {
            // Placeholders follow the key's order: measured speed first, then the speed the
            // modules report. Only the first is followed by MHz in the text, so with 2133 and
            // "3200 MHz" the value reads "Tu memoria funciona a 2133 MHz, pero aguanta 3200 MHz".
            d["Sua\u0020memória\u0020roda\u0020a\u0020{0}\u0020MHz,\u0020mas\u0020aguenta\u0020{1}"] = "Tu\u0020memoria\u0020funciona\u0020a\u0020{0}\u0020MHz,\u0020pero\u0020aguanta\u0020{1}";
            d["Ligue\u0020o\u0020XMP/EXPO\u0020na\u0020BIOS.\u0020Jogos\u0020que\u0020dependem\u0020do\u0020processador\u0020ganham\u0020mais"] = "Activa\u0020XMP/EXPO\u0020en\u0020la\u0020BIOS.\u0020Los\u0020juegos\u0020que\u0020dependen\u0020del\u0020procesador\u0020ganan\u0020más";
            d["Memória\u0020a\u0020{0}\u0020MHz,\u0020o\u0020padrão\u0020de\u0020fábrica"] = "Memoria\u0020a\u0020{0}\u0020MHz,\u0020el\u0020valor\u0020de\u0020fábrica";
            d["Pentes\u0020pra\u0020jogo\u0020costumam\u0020aguentar\u0020mais\u0020com\u0020o\u0020XMP/EXPO.\u0020Confira\u0020na\u0020BIOS"] = "La\u0020memoria\u0020gamer\u0020suele\u0020ir\u0020más\u0020rápido\u0020con\u0020XMP/EXPO.\u0020Revísalo\u0020en\u0020la\u0020BIOS";
            // This is the factory-default key above without its ending. The two are separate keys,
            // so shortening one source text makes it miss rather than fall back to the other.
            d["Memória\u0020a\u0020{0}\u0020MHz"] = "Memoria\u0020a\u0020{0}\u0020MHz";
            d["A\u0020velocidade\u0020máxima\u0020que\u0020os\u0020pentes\u0020informam"] = "La\u0020velocidad\u0020máxima\u0020que\u0020informan\u0020los\u0020módulos";
            // "pentes" becomes "módulos" here, as in most memory entries of this table. The
            // gaming-memory sentence above is the exception and says "La memoria gamer" instead.
            d["Os\u0020{0}\u0020pentes\u0020estão\u0020no\u0020mesmo\u0020canal"] = "Los\u0020{0}\u0020módulos\u0020están\u0020en\u0020el\u0020mismo\u0020canal";
            d["Mudar\u0020um\u0020de\u0020slot\u0020dobra\u0020a\u0020banda\u0020da\u0020memória.\u0020Não\u0020precisa\u0020de\u0020BIOS"] = "Cambiar\u0020uno\u0020de\u0020ranura\u0020duplica\u0020el\u0020ancho\u0020de\u0020banda.\u0020No\u0020hace\u0020falta\u0020la\u0020BIOS";
            d["Resizable\u0020BAR\u0020ligado"] = "Resizable\u0020BAR\u0020activado";
            // The same wording returns in a "Medido agora" entry further down, whose value also
            // says "ve {0} de una vez", so the two lines read alike in Spanish.
            d["A\u0020placa\u0020de\u0020vídeo\u0020enxerga\u0020{0}\u0020de\u0020uma\u0020vez"] = "La\u0020tarjeta\u0020gráfica\u0020ve\u0020{0}\u0020de\u0020una\u0020vez";
            d["Resizable\u0020BAR\u0020desligado"] = "Resizable\u0020BAR\u0020desactivado";
            // The percent signs are literal. In .NET composite formatting only braces are special,
            // so these strings pass through string.Format unchanged.
            d["Ligar\u0020na\u0020BIOS\u0020dá\u0020até\u0020uns\u002010%\u0020em\u0020alguns\u0020jogos,\u0020de\u0020graça"] = "Activarlo\u0020en\u0020la\u0020BIOS\u0020da\u0020hasta\u0020un\u002010%\u0020en\u0020algunos\u0020juegos,\u0020gratis";
            d["Dá\u0020até\u0020uns\u002010%\u0020em\u0020alguns\u0020jogos,\u0020mas\u0020pede\u0020o\u0020Windows\u0020em\u0020modo\u0020UEFI"] = "Da\u0020hasta\u0020un\u002010%\u0020en\u0020algunos\u0020juegos,\u0020pero\u0020pide\u0020Windows\u0020en\u0020modo\u0020UEFI";
            d["O\u0020fTPM\u0020desta\u0020BIOS\u0020causa\u0020travadinhas"] = "El\u0020fTPM\u0020de\u0020esta\u0020BIOS\u0020causa\u0020tirones";
            d["Firmware\u0020{0}:\u0020a\u0020AMD\u0020corrigiu\u0020numa\u0020BIOS\u0020mais\u0020nova"] = "Firmware\u0020{0}:\u0020AMD\u0020lo\u0020corrigió\u0020en\u0020una\u0020BIOS\u0020más\u0020nueva";
            d["Como\u0020fazer"] = "Cómo\u0020hacerlo";
            // The sentence stops at "con la tecla" and has no placeholder. This differs from the
            // "Entre na BIOS com a tecla {0}" entry, which takes the key name as an argument.
            d["Este\u0020PC\u0020não\u0020inicia\u0020em\u0020UEFI:\u0020entre\u0020na\u0020BIOS\u0020pela\u0020tecla"] = "Este\u0020PC\u0020no\u0020arranca\u0020en\u0020UEFI:\u0020entra\u0020a\u0020la\u0020BIOS\u0020con\u0020la\u0020tecla";
            d["Modo\u0020de\u0020teste:\u0020o\u0020PC\u0020não\u0020foi\u0020reiniciado"] = "Modo\u0020de\u0020prueba:\u0020el\u0020PC\u0020no\u0020se\u0020reinició";
            d["O\u0020Windows\u0020não\u0020deixou\u0020reiniciar\u0020direto\u0020na\u0020BIOS.\u0020Use\u0020a\u0020tecla\u0020na\u0020hora\u0020que\u0020o\u0020PC\u0020liga"] = "Windows\u0020no\u0020permitió\u0020reiniciar\u0020directo\u0020a\u0020la\u0020BIOS.\u0020Usa\u0020la\u0020tecla\u0020al\u0020encender\u0020el\u0020PC";
            // The two keys differ only by the question mark. The question's value adds the opening
            // "¿" that Spanish writes and the key lacks.
            d["Reiniciar\u0020direto\u0020na\u0020BIOS"] = "Reiniciar\u0020en\u0020la\u0020BIOS";
            d["Reiniciar\u0020direto\u0020na\u0020BIOS?"] = "¿Reiniciar\u0020en\u0020la\u0020BIOS?";
            // "placa-mãe" is rendered "placa base" here and in the "da placa-mãe…" fragment below,
            // so both texts name the board the same way.
            d["O\u0020PC\u0020reinicia\u0020agora\u0020e\u0020já\u0020abre\u0020a\u0020configuração\u0020da\u0020placa-mãe."] = "El\u0020PC\u0020se\u0020reinicia\u0020ahora\u0020y\u0020abre\u0020la\u0020configuración\u0020de\u0020la\u0020placa\u0020base.";
            d["Salve\u0020o\u0020que\u0020estiver\u0020aberto:\u0020os\u0020programas\u0020fecham."] = "Guarda\u0020lo\u0020que\u0020tengas\u0020abierto:\u0020los\u0020programas\u0020se\u0020cierran.";
            d["Reiniciar\u0020agora"] = "Reiniciar\u0020ahora";
            d["Lá\u0020dentro,\u0020procure"] = "Ya\u0020dentro,\u0020busca";
            d["Pra\u0020salvar\u0020e\u0020sair"] = "Para\u0020guardar\u0020y\u0020salir";
            d["Pra\u0020sair\u0020sem\u0020mudar\u0020nada"] = "Para\u0020salir\u0020sin\u0020cambiar\u0020nada";
            // English setup-menu labels such as Discard Changes stay untranslated in the value. So
            // do Restore Factory Keys and Clear CMOS further down.
            d["Esc\u0020e\u0020Discard\u0020Changes"] = "Esc\u0020y\u0020Discard\u0020Changes";
            // A one-word key carries no context. Any source string that is exactly this word gets
            // "o", whatever sentence it belongs to.
            d["ou"] = "o";
            // Key and value are identical, so a lookup returns the same text.
            d["Perfil\u00201"] = "Perfil\u00201";
            d["Notebooks\u0020e\u0020PCs\u0020de\u0020marca"] = "Portátiles\u0020y\u0020PCs\u0020de\u0020marca";
            d["quase\u0020nunca\u0020têm\u0020essa\u0020opção"] = "casi\u0020nunca\u0020tienen\u0020esta\u0020opción";
            d["aba\u0020de\u0020Overclocking\u0020(ou\u0020Advanced\u0020>\u0020AMD\u0020Overclocking)"] = "pestaña\u0020de\u0020Overclocking\u0020(o\u0020Advanced\u0020>\u0020AMD\u0020Overclocking)";
            d["às\u0020vezes\u0020ligam\u0020sozinhos\u0020numa\u0020BIOS\u0020nova"] = "a\u0020veces\u0020lo\u0020activan\u0020solos\u0020con\u0020una\u0020BIOS\u0020nueva";
            d["botão\u0020no\u0020topo"] = "botón\u0020arriba";
            d["tecla\u0020F8\u0020ou\u0020botão\u0020no\u0020topo"] = "tecla\u0020F8\u0020o\u0020botón\u0020arriba";
            // The value adds the article "la" that the key lacks. If it is inserted into "Abra
            // {0}" below, that gives "Abre la app de soporte de la marca".
            d["app\u0020de\u0020suporte\u0020da\u0020marca"] = "la\u0020app\u0020de\u0020soporte\u0020de\u0020la\u0020marca";
            d["atualização\u0020de\u0020BIOS"] = "actualización\u0020de\u0020BIOS";
            d["ferramenta\u0020de\u0020atualização\u0020(Flash)"] = "herramienta\u0020de\u0020actualización\u0020(Flash)";
            d["Como\u0020fazer\u0020na\u0020BIOS"] = "Cómo\u0020hacerlo\u0020en\u0020la\u0020BIOS";
            // This heading is split over two keys that are looked up separately. Their values,
            // "Leyendo la BIOS" and "de la placa base…", read as one phrase when placed one after
            // the other, and the ellipsis is a single character.
            d["Lendo\u0020a\u0020BIOS"] = "Leyendo\u0020la\u0020BIOS";
            d["da\u0020placa-mãe…"] = "de\u0020la\u0020placa\u0020base…";
            // These fragments keep their spaces at the start and the end as part of the key, so a
            // trimmed source text would not match them.
            d["\u0020na\u0020sua\u0020"] = "\u0020en\u0020tu\u0020";
            d["\u0020na\u0020BIOS"] = "\u0020en\u0020la\u0020BIOS";
            d["\u0020da\u0020sua\u0020"] = "\u0020de\u0020tu\u0020";
            // The keys differ only in the article that agrees with the noun that follows. The
            // values keep the distinction as "el" and "la", so each form needs its own entry.
            d["Como\u0020ligar\u0020o"] = "Cómo\u0020activar\u0020el";
            d["Como\u0020ligar\u0020a"] = "Cómo\u0020activar\u0020la";
            d["Como\u0020atualizar"] = "Cómo\u0020actualizar";
            d["a\u0020BIOS"] = "la\u0020BIOS";
            d["Como\u0020deixar\u0020a\u0020memória"] = "Cómo\u0020poner\u0020la\u0020memoria";
            d["em\u0020canal\u0020duplo"] = "en\u0020doble\u0020canal";
            d["virtualização"] = "virtualización";
            // The product name stays lower-case in key and value. The Spanish drops the article
            // the Portuguese puts before it, here and in the other entries that name it.
            d["O\u0020folga\u0020mostra\u0020o\u0020caminho\u0020e\u0020confere\u0020depois."] = "folga\u0020te\u0020muestra\u0020el\u0020camino\u0020y\u0020lo\u0020comprueba\u0020después.";
            // Placeholders run in key order, running speed then reported speed, so with 2400 and
            // 3600 the value reads "Medido ahora: funciona a 2400 MHz, los módulos informan 3600
            // MHz."
            d["Medido\u0020agora:\u0020rodando\u0020a\u0020{0}\u0020MHz,\u0020os\u0020pentes\u0020informam\u0020{1}\u0020MHz."] = "Medido\u0020ahora:\u0020funciona\u0020a\u0020{0}\u0020MHz,\u0020los\u0020módulos\u0020informan\u0020{1}\u0020MHz.";
            // Two amounts go in, what the card sees now and what it would see with the feature on.
            // The value drops "com ele ligado" for a single "Activado".
            d["Medido\u0020agora:\u0020a\u0020placa\u0020de\u0020vídeo\u0020enxerga\u0020{0}\u0020de\u0020uma\u0020vez.\u0020Com\u0020ele\u0020ligado,\u0020seriam\u0020os\u0020{1}."] = "Medido\u0020ahora:\u0020la\u0020tarjeta\u0020gráfica\u0020ve\u0020{0}\u0020de\u0020una\u0020vez.\u0020Activado,\u0020vería\u0020los\u0020{1}.";
            // {1} and {2} sit side by side with no space, so the second argument is appended
            // straight after the first. Any separator between them has to be part of that
            // argument.
            d["Medido\u0020agora:\u0020fTPM\u0020{0},\u0020numa\u0020BIOS\u0020{1}{2}."] = "Medido\u0020ahora:\u0020fTPM\u0020{0},\u0020en\u0020una\u0020BIOS\u0020{1}{2}.";
            // {0} is the module count and {1} the shared channel. Both stay in the same places in
            // the value.
            d["Medido\u0020agora:\u0020{0}\u0020pentes,\u0020todos\u0020no\u0020canal\u0020{1}."] = "Medido\u0020ahora:\u0020{0}\u0020módulos,\u0020todos\u0020en\u0020el\u0020canal\u0020{1}.";
            d["Medido\u0020agora:\u0020a\u0020virtualização\u0020está\u0020desligada\u0020na\u0020BIOS."] = "Medido\u0020ahora:\u0020la\u0020virtualización\u0020está\u0020desactivada\u0020en\u0020la\u0020BIOS.";
            d["Medido\u0020agora:\u0020Secure\u0020Boot\u0020desligado,\u0020com\u0020o\u0020PC\u0020já\u0020iniciando\u0020em\u0020UEFI."] = "Medido\u0020ahora:\u0020Secure\u0020Boot\u0020desactivado,\u0020con\u0020el\u0020PC\u0020ya\u0020arrancando\u0020en\u0020UEFI.";
            d["Medido\u0020agora:\u0020o\u0020PC\u0020inicia\u0020no\u0020modo\u0020legado,\u0020sem\u0020Secure\u0020Boot."] = "Medido\u0020ahora:\u0020el\u0020PC\u0020arranca\u0020en\u0020modo\u0020heredado,\u0020sin\u0020Secure\u0020Boot.";
            // Both placeholders are kept, and the middle dot between them stays as the separator
            // in the Spanish text.
            d["Feita\u0020pela\u0020{0}:\u0020os\u0020menus\u0020seguem\u0020os\u0020dela\u0020·\u0020{1}"] = "Fabricada\u0020por\u0020{0}:\u0020los\u0020menús\u0020siguen\u0020los\u0020suyos\u0020·\u0020{1}";
            d["Desligue\u0020o\u0020PC\u0020e\u0020tire\u0020da\u0020tomada"] = "Apaga\u0020el\u0020PC\u0020y\u0020desenchúfalo";
            d["Toque\u0020numa\u0020parte\u0020de\u0020metal\u0020do\u0020gabinete\u0020antes,\u0020pra\u0020descarregar\u0020a\u0020estática."] = "Toca\u0020antes\u0020una\u0020parte\u0020metálica\u0020del\u0020gabinete\u0020para\u0020descargar\u0020la\u0020estática.";
            d["Mude\u0020um\u0020dos\u0020pentes\u0020de\u0020slot"] = "Cambia\u0020uno\u0020de\u0020los\u0020módulos\u0020de\u0020ranura";
            // The ordinals "2º" and "4º" become "2.ª" and "4.ª", feminine to agree with "ranura".
            // The slot labels in parentheses are copied unchanged.
            d["Com\u00204\u0020slots,\u0020o\u0020certo\u0020costuma\u0020ser\u0020o\u00202º\u0020e\u0020o\u00204º\u0020a\u0020partir\u0020do\u0020processador\u0020(A2\u0020e\u0020B2).\u0020Confira\u0020no\u0020manual\u0020da\u0020placa."] = "Con\u00204\u0020ranuras,\u0020lo\u0020correcto\u0020suele\u0020ser\u0020la\u00202.ª\u0020y\u0020la\u00204.ª\u0020desde\u0020el\u0020procesador\u0020(A2\u0020y\u0020B2).\u0020Revisa\u0020el\u0020manual\u0020de\u0020la\u0020placa.";
            d["Coloque\u0020cada\u0020pente\u0020num\u0020slot\u0020de\u0020canal\u0020diferente.\u0020O\u0020manual\u0020da\u0020placa\u0020mostra\u0020quais."] = "Pon\u0020cada\u0020módulo\u0020en\u0020una\u0020ranura\u0020de\u0020canal\u0020distinto.\u0020El\u0020manual\u0020de\u0020la\u0020placa\u0020indica\u0020cuáles.";
            d["Encaixe\u0020até\u0020as\u0020duas\u0020travas\u0020fecharem"] = "Encaja\u0020hasta\u0020que\u0020cierren\u0020las\u0020dos\u0020trabas";
            d["Faz\u0020um\u0020clique.\u0020Pente\u0020meio\u0020encaixado\u0020não\u0020liga\u0020ou\u0020some\u0020da\u0020contagem."] = "Hace\u0020clic.\u0020Un\u0020módulo\u0020mal\u0020encajado\u0020no\u0020arranca\u0020o\u0020no\u0020se\u0020cuenta.";
            d["Ligue\u0020e\u0020abra\u0020o\u0020folga"] = "Enciende\u0020y\u0020abre\u0020folga";
            d["A\u0020linha\u0020da\u0020memória\u0020tem\u0020que\u0020mostrar\u0020canal\u0020duplo."] = "La\u0020línea\u0020de\u0020la\u0020memoria\u0020debe\u0020mostrar\u0020doble\u0020canal.";
            d["Se\u0020o\u0020PC\u0020não\u0020ligar,\u0020desligue\u0020da\u0020tomada\u0020e\u0020confira\u0020o\u0020encaixe."] = "Si\u0020el\u0020PC\u0020no\u0020enciende,\u0020desenchúfalo\u0020y\u0020revisa\u0020el\u0020encaje.";
            d["Entre\u0020na\u0020BIOS\u0020com\u0020a\u0020tecla\u0020{0}"] = "Entra\u0020a\u0020la\u0020BIOS\u0020con\u0020la\u0020tecla\u0020{0}";
            // The button named inside the text is written "Reiniciar en la BIOS", the same value
            // given to the "Reiniciar direto na BIOS" key above. Changing that button's Spanish
            // text means changing this sentence too, or the two stop matching.
            d["Aperte\u0020várias\u0020vezes\u0020assim\u0020que\u0020a\u0020tela\u0020apagar.\u0020Ou\u0020use\u0020o\u0020botão\u0020Reiniciar\u0020direto\u0020na\u0020BIOS,\u0020aqui\u0020embaixo."] = "Púlsala\u0020varias\u0020veces\u0020en\u0020cuanto\u0020se\u0020apague\u0020la\u0020pantalla.\u0020O\u0020usa\u0020el\u0020botón\u0020Reiniciar\u0020en\u0020la\u0020BIOS,\u0020aquí\u0020abajo.";
            d["Aperte\u0020várias\u0020vezes\u0020assim\u0020que\u0020a\u0020tela\u0020apagar,\u0020antes\u0020do\u0020logo\u0020do\u0020Windows."] = "Púlsala\u0020varias\u0020veces\u0020en\u0020cuanto\u0020se\u0020apague\u0020la\u0020pantalla,\u0020antes\u0020del\u0020logo\u0020de\u0020Windows.";
            d["Aperte\u0020{0}\u0020pro\u0020modo\u0020avançado"] = "Pulsa\u0020{0}\u0020para\u0020el\u0020modo\u0020avanzado";
            d["A\u0020BIOS\u0020abre\u0020numa\u0020tela\u0020simplificada;\u0020as\u0020opções\u0020abaixo\u0020ficam\u0020no\u0020modo\u0020avançado."] = "La\u0020BIOS\u0020abre\u0020en\u0020una\u0020pantalla\u0020simplificada;\u0020las\u0020opciones\u0020de\u0020abajo\u0020están\u0020en\u0020el\u0020modo\u0020avanzado.";
            // The value already carries its article, so inserted as {1} in the support-page entry
            // below it reads "busca el modelo de la placa".
            d["o\u0020modelo\u0020da\u0020placa"] = "el\u0020modelo\u0020de\u0020la\u0020placa";
            d["Antes:\u0020baixe\u0020a\u0020BIOS\u0020mais\u0020nova"] = "Antes:\u0020descarga\u0020la\u0020BIOS\u0020más\u0020nueva";
            // {0} is the maker and {1} what to search for, in the same order as the key. The FAT32
            // file-system name is kept as is.
            d["Na\u0020página\u0020de\u0020suporte\u0020da\u0020{0},\u0020procure\u0020{1}.\u0020Copie\u0020o\u0020arquivo\u0020pra\u0020um\u0020pendrive\u0020em\u0020FAT32."] = "En\u0020la\u0020página\u0020de\u0020soporte\u0020de\u0020{0},\u0020busca\u0020{1}.\u0020Copia\u0020el\u0020archivo\u0020a\u0020un\u0020pendrive\u0020en\u0020FAT32.";
            d["placa"] = "la\u0020placa";
            d["Abra\u0020{0}"] = "Abre\u0020{0}";
            // Used with a location fragment, the value reads "Está en {0}.". The closing period is
            // part of the key, so the same text without it is a different entry.
            d["Fica\u0020em\u0020{0}."] = "Está\u0020en\u0020{0}.";
            d["Escolha\u0020o\u0020arquivo\u0020e\u0020espere\u0020terminar"] = "Elige\u0020el\u0020archivo\u0020y\u0020espera\u0020a\u0020que\u0020termine";
            d["Leva\u0020uns\u0020minutos.\u0020Não\u0020desligue\u0020nem\u0020tire\u0020da\u0020tomada\u0020no\u0020meio."] = "Tarda\u0020unos\u0020minutos.\u0020No\u0020apagues\u0020ni\u0020desenchufes\u0020a\u0020mitad.";
            d["Depois,\u0020ligue\u0020o\u0020XMP\u0020de\u0020novo"] = "Después,\u0020vuelve\u0020a\u0020activar\u0020el\u0020XMP";
            d["Atualizar\u0020a\u0020BIOS\u0020volta\u0020as\u0020opções\u0020ao\u0020padrão."] = "Actualizar\u0020la\u0020BIOS\u0020devuelve\u0020las\u0020opciones\u0020a\u0020los\u0020valores\u0020de\u0020fábrica.";
            // The whole paragraph is the key, so one changed character in the source text, even a
            // comma, makes the lookup miss.
            d["É\u0020o\u0020passo\u0020mais\u0020arriscado\u0020deste\u0020guia:\u0020faltar\u0020luz\u0020no\u0020meio\u0020pode\u0020estragar\u0020a\u0020placa.\u0020Se\u0020não\u0020quiser\u0020arriscar,\u0020deixe\u0020como\u0020está;\u0020as\u0020travadinhas\u0020incomodam,\u0020mas\u0020não\u0020estragam\u0020nada."] = "Es\u0020el\u0020paso\u0020más\u0020arriesgado\u0020de\u0020esta\u0020guía:\u0020un\u0020corte\u0020de\u0020luz\u0020a\u0020mitad\u0020puede\u0020dañar\u0020la\u0020placa.\u0020Si\u0020no\u0020quieres\u0020arriesgar,\u0020déjalo\u0020así;\u0020los\u0020tirones\u0020molestan,\u0020pero\u0020no\u0020rompen\u0020nada.";
            d["O\u0020seu\u0020Windows\u0020já\u0020inicia\u0020em\u0020UEFI."] = "Tu\u0020Windows\u0020ya\u0020arranca\u0020en\u0020UEFI.";
            d["nomes\u0020podem\u0020variar"] = "los\u0020nombres\u0020pueden\u0020variar";
            d["Não\u0020mexa\u0020em\u0020{0}"] = "No\u0020toques\u0020{0}";
            // The tool name MBR2GPT and the abbreviations CSM and UEFI are copied unchanged into
            // the value.
            d["O\u0020seu\u0020Windows\u0020inicia\u0020no\u0020modo\u0020legado:\u0020sem\u0020o\u0020CSM\u0020ele\u0020não\u0020liga,\u0020e\u0020com\u0020o\u0020CSM\u0020o\u0020Resizable\u0020BAR\u0020não\u0020funciona.\u0020Antes,\u0020o\u0020disco\u0020teria\u0020que\u0020ser\u0020convertido\u0020pra\u0020UEFI\u0020(MBR2GPT),\u0020um\u0020passo\u0020à\u0020parte."] = "Tu\u0020Windows\u0020arranca\u0020en\u0020modo\u0020heredado:\u0020sin\u0020el\u0020CSM\u0020no\u0020inicia,\u0020y\u0020con\u0020el\u0020CSM\u0020Resizable\u0020BAR\u0020no\u0020funciona.\u0020Antes\u0020habría\u0020que\u0020convertir\u0020el\u0020disco\u0020a\u0020UEFI\u0020(MBR2GPT),\u0020un\u0020paso\u0020aparte.";
            d["Mude\u0020{0}\u0020para\u0020{1}."] = "Cambia\u0020{0}\u0020a\u0020{1}.";
            d["Salve\u0020com\u0020F10\u0020e\u0020confirme"] = "Guarda\u0020con\u0020F10\u0020y\u0020confirma";
            // The shorter key below is the first sentence of this one. They are separate entries,
            // so neither text is found by looking up the other.
            d["O\u0020PC\u0020reinicia\u0020sozinho.\u0020Na\u0020primeira\u0020vez\u0020pode\u0020demorar\u0020mais:\u0020ele\u0020está\u0020testando\u0020a\u0020memória."] = "El\u0020PC\u0020se\u0020reinicia\u0020solo.\u0020La\u0020primera\u0020vez\u0020puede\u0020tardar\u0020más:\u0020está\u0020probando\u0020la\u0020memoria.";
            d["O\u0020PC\u0020reinicia\u0020sozinho."] = "El\u0020PC\u0020se\u0020reinicia\u0020solo.";
            d["Abra\u0020o\u0020folga\u0020de\u0020novo"] = "Abre\u0020folga\u0020otra\u0020vez";
            // The value writes "OK" in capitals, the same text the components table gives for the
            // "Ok" key. So the instruction names the label as it is shown in Spanish.
            d["A\u0020linha\u0020tem\u0020que\u0020ficar\u0020Ok.\u0020No\u0020AMD\u0020Software\u0020ele\u0020aparece\u0020como\u0020Smart\u0020Access\u0020Memory."] = "La\u0020línea\u0020debe\u0020quedar\u0020en\u0020OK.\u0020En\u0020AMD\u0020Software\u0020aparece\u0020como\u0020Smart\u0020Access\u0020Memory.";
            d["A\u0020linha\u0020tem\u0020que\u0020ficar\u0020Ok."] = "La\u0020línea\u0020debe\u0020quedar\u0020en\u0020OK.";
            // This is another paragraph-length key. It must match the source text word for word,
            // including the colons that split its clauses.
            d["Se\u0020travar\u0020ou\u0020der\u0020tela\u0020azul,\u0020volte\u0020e\u0020desligue\u0020o\u0020perfil:\u0020nem\u0020todo\u0020processador\u0020segura\u0020a\u0020velocidade\u0020toda.\u0020Se\u0020não\u0020ligar,\u0020espere:\u0020a\u0020placa\u0020volta\u0020sozinha\u0020ao\u0020padrão\u0020depois\u0020de\u0020algumas\u0020tentativas."] = "Si\u0020se\u0020cuelga\u0020o\u0020da\u0020pantalla\u0020azul,\u0020vuelve\u0020y\u0020desactiva\u0020el\u0020perfil:\u0020no\u0020todo\u0020procesador\u0020aguanta\u0020la\u0020velocidad\u0020completa.\u0020Si\u0020no\u0020arranca,\u0020espera:\u0020la\u0020placa\u0020vuelve\u0020sola\u0020a\u0020los\u0020valores\u0020de\u0020fábrica\u0020tras\u0020unos\u0020intentos.";
            d["Ganho\u0020de\u00200\u0020a\u0020uns\u002010%,\u0020depende\u0020do\u0020jogo;\u0020em\u0020poucos\u0020cai\u0020um\u0020pouco.\u0020Se\u0020a\u0020tela\u0020ficar\u0020preta,\u0020ligue\u0020o\u0020monitor\u0020na\u0020placa\u0020de\u0020vídeo.\u0020Em\u0020último\u0020caso,\u0020o\u0020Clear\u0020CMOS\u0020volta\u0020tudo\u0020ao\u0020padrão."] = "Ganancia\u0020de\u00200\u0020a\u0020un\u002010%,\u0020según\u0020el\u0020juego;\u0020en\u0020pocos\u0020baja\u0020un\u0020poco.\u0020Si\u0020la\u0020pantalla\u0020queda\u0020negra,\u0020conecta\u0020el\u0020monitor\u0020a\u0020la\u0020tarjeta\u0020gráfica.\u0020En\u0020último\u0020caso,\u0020Clear\u0020CMOS\u0020lo\u0020devuelve\u0020todo\u0020a\u0020fábrica.";
            d["Só\u0020faz\u0020falta\u0020pra\u0020WSL2,\u0020máquinas\u0020virtuais\u0020e\u0020emuladores\u0020de\u0020Android.\u0020Em\u0020jogo\u0020não\u0020muda\u0020nada."] = "Solo\u0020hace\u0020falta\u0020para\u0020WSL2,\u0020máquinas\u0020virtuales\u0020y\u0020emuladores\u0020de\u0020Android.\u0020En\u0020juegos\u0020no\u0020cambia\u0020nada.";
            d["Só\u0020alguns\u0020anti-cheats\u0020pedem\u0020(Valorant,\u0020FACEIT).\u0020Em\u0020desempenho\u0020não\u0020muda\u0020nada.\u0020Se\u0020a\u0020BIOS\u0020reclamar\u0020das\u0020chaves,\u0020use\u0020Restore\u0020Factory\u0020Keys."] = "Solo\u0020algunos\u0020anti-cheats\u0020lo\u0020piden\u0020(Valorant,\u0020FACEIT).\u0020En\u0020rendimiento\u0020no\u0020cambia\u0020nada.\u0020Si\u0020la\u0020BIOS\u0020se\u0020queja\u0020de\u0020las\u0020claves,\u0020usa\u0020Restore\u0020Factory\u0020Keys.";
            d["Se\u0020der\u0020errado"] = "Si\u0020algo\u0020sale\u0020mal";
            d["Vale\u0020a\u0020pena?"] = "¿Vale\u0020la\u0020pena?";
            d["Leia\u0020antes"] = "Léelo\u0020antes";
            // These are the lower-case counterparts of the capitalised "Feita pela {0}" wording
            // above. Each case is its own key under the default comparer.
            d["feita\u0020pela\u0020{0}"] = "fabricada\u0020por\u0020{0}";
            d["firmware\u0020{0}"] = "firmware\u0020{0}";
            d["Como\u0020ligar"] = "Cómo\u0020activar";
            d["Como\u0020resolver"] = "Cómo\u0020resolver";
            // The masculine forms here take a placeholder after the middle dot. The feminine
            // "ligada" and "desligada" entries below map to "activada" and "desactivada", so the
            // caller has to use the form that agrees with its noun.
            d["ligado\u0020·\u0020{0}"] = "activado\u0020·\u0020{0}";
            d["desligado\u0020·\u0020{0}"] = "desactivado\u0020·\u0020{0}";
            // This is the capitalised counterpart of "virtualização" above. The default comparer
            // keeps both, and a case-insensitive one would let this assignment replace the other.
            d["Virtualização"] = "Virtualización";
            d["ligada\u0020·\u0020Hyper-V\u0020rodando"] = "activada\u0020·\u0020Hyper-V\u0020en\u0020marcha";
            d["ligada"] = "activada";
            d["desligada"] = "desactivada";
        }
    }
}
