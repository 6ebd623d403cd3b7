-- SingleFeeder database schema: the tables, views and stored procedures that the code of
-- SingleFeederDB uses. DatabaseCommands.CreateDatabase runs it through MySqlScriptWrapper in the
-- new, empty database. tbl_version_database holds the version that CheckDatabaseVersion reads.
-- created_on is NOT NULL: the code inserts NULL into it, which the server turns into the current time.
SET NAMES utf8mb4;

-- Tables
CREATE TABLE `tbl_version_database` (
  `id_version_database` INT NOT NULL AUTO_INCREMENT,
  `versionnumber` INT NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_version_database`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_segmentation` (
  `segmentation` INT NOT NULL DEFAULT 0
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_database_settings` (
  `id_database` VARCHAR(36) NOT NULL,
  `base_languages_short_id` VARCHAR(16) NULL,
  `sharedPictureDirectory` VARCHAR(1024) NULL,
  `sharedDocumentDirectory` VARCHAR(1024) NULL,
  `large_file_chunk_size` INT NULL,
  `maxNumberOfTargetlanguages` INT NULL,
  `maxNumberOfNewDocumentsDuringLastYear` INT NULL,
  `maxTranslationPercentage` DOUBLE NULL,
  `maxPublishedPagesDuringLastYear` INT NULL,
  `maxReusageRate` DOUBLE NULL,
  `模具单束抽头数_TP` DOUBLE NULL,
  `模具标长_TL` DOUBLE NULL,
  `模具跳束数_PP` DOUBLE NULL,
  `模具进线抽头数_ND` DOUBLE NULL,
  `模款楞距_RR` DOUBLE NULL,
  `DbFileLimitWarn` INT NULL,
  `DbLastUpdatedTime` DATETIME NULL,
  `LicenseLastUpdatedTime` DATETIME NULL,
  `NumberOfLanguagesWarn` INT NULL,
  `NumberOfNodesWarn` INT NULL,
  `number` TEXT NULL,
  `inumber` TEXT NULL,
  `textLengthVarianceMaxPercentage` TINYINT UNSIGNED NOT NULL DEFAULT 50,
  `textLengthVarianceMaxWords` TINYINT UNSIGNED NOT NULL DEFAULT 3,
  `textLengthVarianceMinCharacters` TINYINT UNSIGNED NOT NULL DEFAULT 3,
  PRIMARY KEY (`id_database`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_languages` (
  `id_languages_short` VARCHAR(16) NOT NULL,
  `languages` VARCHAR(255) NOT NULL,
  `lcid` INT NULL,
  `framemaker_language_id` VARCHAR(64) NULL,
  PRIMARY KEY (`id_languages_short`),
  UNIQUE KEY `uq_languages` (`languages`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_framemaker_language` (
  `id_framemaker_language` VARCHAR(64) NOT NULL,
  `description` VARCHAR(255) NULL,
  `order_by` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id_framemaker_language`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_blacklist` (
  `id_blacklist` INT NOT NULL AUTO_INCREMENT,
  `blacklistEntry` VARCHAR(255) NOT NULL,
  `languages_short_id` VARCHAR(16) NOT NULL,
  PRIMARY KEY (`id_blacklist`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_seperator` (
  `id_seperator` INT NOT NULL AUTO_INCREMENT,
  `seperator` VARCHAR(64) NOT NULL,
  `languages_short_id` VARCHAR(16) NOT NULL,
  `excludedFromSentence` TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id_seperator`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_quotation_marks` (
  `languages_short_id` VARCHAR(16) NOT NULL,
  `PrimaryStart` VARCHAR(8) NULL,
  `PrimaryEnd` VARCHAR(8) NULL,
  `SecondaryStart` VARCHAR(8) NULL,
  `SecondaryEnd` VARCHAR(8) NULL,
  PRIMARY KEY (`languages_short_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_category` (
  `id_category` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  `parent_id` INT NULL,
  `tree` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id_category`),
  KEY `ix_category_parent` (`parent_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document` (
  `id_document` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  `version` INT NULL,
  `category_id` INT NULL,
  `tree` INT NOT NULL DEFAULT 0,
  `save_state` INT NULL,
  `dbversionnumber` INT NULL,
  `user_id` INT NULL,
  `stylesheet_id` INT NULL,
  `xml` LONGTEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  -- the id under the name that the module query of ReadTranslationCommands reads (ChildDocumentDetails), set by CreateDocument
  `ChildDocumentId` INT NULL,
  PRIMARY KEY (`id_document`),
  KEY `ix_document_category` (`category_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_has_tbl_document` (
  `document_id` INT NOT NULL,
  `pos` INT NOT NULL,
  `child_document_id` INT NOT NULL,
  `paranum` INT NULL,
  PRIMARY KEY (`document_id`, `pos`),
  KEY `ix_dhd_child` (`child_document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_has_tbl_status` (
  `document_id` INT NOT NULL,
  `status_id` INT NOT NULL,
  PRIMARY KEY (`document_id`, `status_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_paragraph` (
  `paraunique` VARCHAR(64) NOT NULL,
  `HeadingId` TEXT NULL,
  `TargetHeadingId` TEXT NULL,
  `TocFieldId` TEXT NULL,
  `ModulePosition` TEXT NULL,
  `TargetModulePosition` TEXT NULL,
  `MIFUnique` TEXT NULL,
  `MIFXRefFormatName` TEXT NULL,
  `MIFInsetId` TEXT NULL,
  `DOCXUnique` TEXT NULL,
  `LinkToMIFUnique` TEXT NULL,
  `MIFPart` TEXT NULL,
  `MIFDelimiter` TEXT NULL,
  `DOCXPart` TEXT NULL,
  `DOCXCommentId` TEXT NULL,
  `DOCXCommentTextId` TEXT NULL,
  `DOCXIndexEntry` TEXT NULL,
  `LinkToDOCXUnique` TEXT NULL,
  `LatentStyleName` TEXT NULL,
  `DisplayStyleName` TEXT NULL,
  `IsNumberedHeading` TEXT NULL,
  `PPTXSlideId` TEXT NULL,
  `PPTXParagraphId` TEXT NULL,
  `IDMLStoryId` TEXT NULL,
  `IDMLParagraphId` TEXT NULL,
  `IDMLBreakId` TEXT NULL,
  `IDMLCharacterIndexes` TEXT NULL,
  `XLIFFFileId` TEXT NULL,
  `XLIFFUnitId` TEXT NULL,
  `XLIFFTextId` TEXT NULL,
  `FileId` TEXT NULL,
  `GlossaryName` TEXT NULL,
  `TocEntryId` TEXT NULL,
  `XrefType` TEXT NULL,
  `StyleName` TEXT NULL,
  `FirstLineIndent` TEXT NULL,
  `LeftIndent` TEXT NULL,
  `RightIndent` TEXT NULL,
  `TextAlignment` TEXT NULL,
  `SpacingBefore` TEXT NULL,
  `SpacingAfter` TEXT NULL,
  `LineSpacingType` TEXT NULL,
  `LineSpacing` TEXT NULL,
  PRIMARY KEY (`paraunique`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_has_tbl_paragraph` (
  `document_id` INT NOT NULL,
  `paranum` INT NOT NULL,
  `paraunique` VARCHAR(64) NOT NULL,
  PRIMARY KEY (`document_id`, `paranum`),
  KEY `ix_dhp_paraunique` (`paraunique`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_paragraph_has_tbl_translation_set` (
  `paraunique` VARCHAR(64) NOT NULL,
  `pos` INT NOT NULL,
  `translation_id` INT NOT NULL,
  PRIMARY KEY (`paraunique`, `pos`),
  KEY `ix_pht_translation` (`translation_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_translation_set` (
  `id_translation` INT NOT NULL AUTO_INCREMENT,
  `category_id` INT NULL,
  `span_set_id` INT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_translation`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_span` (
  `id_span` INT NOT NULL AUTO_INCREMENT,
  `span` MEDIUMTEXT NOT NULL,
  `languages_short_id` VARCHAR(16) NOT NULL,
  `characters` INT NULL,
  `words` INT NULL,
  `crc32` VARCHAR(16) NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_span`),
  KEY `ix_span_crc` (`languages_short_id`, `crc32`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_set` (
  `id_style_set` INT NOT NULL AUTO_INCREMENT,
  `span_id` INT NOT NULL,
  `translation_id` INT NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_style_set`),
  KEY `ix_sts_span` (`span_id`),
  KEY `ix_sts_translation` (`translation_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style` (
  `id_style` INT NOT NULL AUTO_INCREMENT,
  `style_set_id` INT NOT NULL,
  `FormatStartIndex` INT NULL,
  `FormatLength` INT NULL,
  `StyleName` TEXT NULL,
  `FontWeight` TEXT NULL,
  `BaselineAlignment` TEXT NULL,
  `FontFamily` TEXT NULL,
  `FontSize` DOUBLE NULL,
  `FontStyle` TEXT NULL,
  `ForeColor` INT NULL,
  `HighlightColor` INT NULL,
  `Strikethrough` TEXT NULL,
  `UnderlineDecoration` TEXT NULL,
  `MarkerIds` TEXT NULL,
  `XRefId` TEXT NULL,
  `HyperlinkUrl` TEXT NULL,
  `picture_set_id` INT NULL,
  `PictureWidth` INT NULL,
  `PictureHeight` INT NULL,
  `FieldCode` TEXT NULL,
  `FieldValue` TEXT NULL,
  `HLTextOnly` TEXT NULL,
  `Spacing` TEXT NULL,
  `FootNoteId` TEXT NULL,
  `CommentIds` TEXT NULL,
  `variable_name` TEXT NULL,
  `CaptionStyle` TEXT NULL,
  `PictureFormatXPosType` TEXT NULL,
  `PictureStyle` TEXT NULL,
  `BackgroundColor` TEXT NULL,
  `CharacterSpacing` TEXT NULL,
  `Comment` TEXT NULL,
  `CommentId` TEXT NULL,
  `DisplayType` TEXT NULL,
  `FieldHash` TEXT NULL,
  `FontColor` TEXT NULL,
  `FootNote` INT NULL,
  `Hyperlink` TEXT NULL,
  `ImageHash` TEXT NULL,
  `IsOblique` TEXT NULL,
  `MD_Status` TEXT NULL,
  `Marker` TEXT NULL,
  `MoveIds` TEXT NULL,
  `OwnCommentId` TEXT NULL,
  `Picture` INT NULL,
  `SpaceType` INT NULL,
  `TextColor` TEXT NULL,
  `TextDecorations` TEXT NULL,
  `TextPosition` TEXT NULL,
  `Typeface` TEXT NULL,
  `VariableHash` TEXT NULL,
  `XRef` INT NULL,
  `XrefHash` TEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_style`),
  KEY `ix_style_set` (`style_set_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_status` (
  `id_status` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NULL,
  `languages_short_id` VARCHAR(16) NULL,
  `isTerminology` TINYINT NOT NULL DEFAULT 0,
  `showInSatellite` TINYINT NOT NULL DEFAULT 0,
  `forDocuments` TINYINT NOT NULL DEFAULT 0,
  `forTranslations` TINYINT NOT NULL DEFAULT 0,
  `blocked` TINYINT NOT NULL DEFAULT 0,
  `translationInProgress` TINYINT NOT NULL DEFAULT 0,
  `Final` TINYINT NOT NULL DEFAULT 0,
  `Frozen` TINYINT NOT NULL DEFAULT 0,
  `Skip` TINYINT NOT NULL DEFAULT 0,
  `closed` TINYINT NOT NULL DEFAULT 0,
  `isAREDBinUSE` TINYINT NOT NULL DEFAULT 0,
  `isTranslatedInXAMLeditor` TINYINT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id_status`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_translation_set_has_tbl_status` (
  `translation_id` INT NOT NULL,
  `status_id` INT NOT NULL,
  PRIMARY KEY (`translation_id`, `status_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_span_has_tbl_status` (
  `span_id` INT NOT NULL,
  `status_id` INT NOT NULL,
  PRIMARY KEY (`span_id`, `status_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_picture` (
  `id_picture` INT NOT NULL AUTO_INCREMENT,
  `user_id` INT NULL,
  `name` VARCHAR(255) NOT NULL,
  `data` LONGBLOB NULL,
  `data_large_file_id` INT NULL,
  `originaldata` LONGBLOB NULL,
  `originaldata_large_file_id` INT NULL,
  `previewdata` LONGBLOB NULL,
  `crc32` VARCHAR(16) NULL,
  `datatyp` VARCHAR(32) NULL,
  `svg` LONGBLOB NULL,
  `width` INT NULL,
  `height` INT NULL,
  `category_id` INT NULL,
  `statistic_id` INT NULL,
  `version` INT NULL,
  `unsupported` TINYINT NOT NULL DEFAULT 0,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_picture`),
  KEY `ix_picture_crc` (`crc32`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_picture_set` (
  `id_picture_set` INT NOT NULL AUTO_INCREMENT,
  `picture_id` INT NOT NULL,
  `languages_short_id` VARCHAR(16) NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_picture_set`, `languages_short_id`),
  KEY `ix_picture_set_picture` (`picture_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_picture_file` (
  `filename` VARCHAR(255) NOT NULL,
  `crc32` VARCHAR(16) NULL,
  PRIMARY KEY (`filename`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_has_picture_set` (
  `document_id` INT NOT NULL,
  `picture_set_id` INT NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`document_id`, `picture_set_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_docx_document` (
  `id_docx_document` INT NOT NULL AUTO_INCREMENT,
  `filename` VARCHAR(1024) NOT NULL,
  `original_languages_short_id` VARCHAR(16) NULL,
  `document_id` INT NOT NULL,
  `originalcontent` LONGBLOB NULL,
  `originalcontent_large_file_id` INT NULL,
  `content` LONGBLOB NULL,
  `content_large_file_id` INT NULL,
  `ClipboardHTML` LONGBLOB NULL,
  `CommentTimestamps` LONGTEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_docx_document`),
  KEY `ix_docx_document_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_pptx_document` (
  `id_pptx_document` INT NOT NULL AUTO_INCREMENT,
  `filename` VARCHAR(1024) NOT NULL,
  `original_languages_short_id` VARCHAR(16) NULL,
  `document_id` INT NOT NULL,
  `originalcontent` LONGBLOB NULL,
  `originalcontent_large_file_id` INT NULL,
  `content` LONGBLOB NULL,
  `content_large_file_id` INT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_pptx_document`),
  KEY `ix_pptx_document_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_idml_document` (
  `id_idml_document` INT NOT NULL AUTO_INCREMENT,
  `filename` VARCHAR(1024) NOT NULL,
  `original_languages_short_id` VARCHAR(16) NULL,
  `document_id` INT NOT NULL,
  `originalcontent` LONGBLOB NULL,
  `originalcontent_large_file_id` INT NULL,
  `content` LONGBLOB NULL,
  `content_large_file_id` INT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_idml_document`),
  KEY `ix_idml_document_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_xliff_document` (
  `id_xliff_document` INT NOT NULL AUTO_INCREMENT,
  `filename` VARCHAR(1024) NOT NULL,
  `original_languages_short_id` VARCHAR(16) NULL,
  `document_id` INT NOT NULL,
  `originalcontent` LONGBLOB NULL,
  `originalcontent_large_file_id` INT NULL,
  `content` LONGBLOB NULL,
  `content_large_file_id` INT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_xliff_document`),
  KEY `ix_xliff_document_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_docx_document_has_tbl_variant` (
  `docx_document_id` INT NOT NULL,
  `comment_id` VARCHAR(64) NOT NULL,
  `variant_id` INT NOT NULL,
  PRIMARY KEY (`docx_document_id`, `comment_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_docx_linkfile` (
  `id_docx_linkfile` INT NOT NULL AUTO_INCREMENT,
  `docx_document_id` INT NOT NULL,
  `relationship_name` VARCHAR(255) NULL,
  `filename` VARCHAR(1024) NOT NULL,
  `data` LONGBLOB NULL,
  PRIMARY KEY (`id_docx_linkfile`),
  KEY `ix_linkfile_docx` (`docx_document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_framemaker_document` (
  `id_framemaker_document` INT NOT NULL AUTO_INCREMENT,
  `filename` VARCHAR(1024) NOT NULL,
  `document_id` INT NOT NULL,
  `original_languages_short_id` VARCHAR(16) NULL,
  `mif_original` LONGBLOB NULL,
  `mif_original_large_file_id` INT NULL,
  `mif_xml` LONGBLOB NULL,
  `mif_xml_large_file_id` INT NULL,
  `mif_clipboard_xml` LONGBLOB NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_framemaker_document`),
  KEY `ix_framemaker_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_framemaker_inset` (
  `id_framemaker_inset` VARCHAR(64) NOT NULL,
  `type` VARCHAR(64) NULL,
  `framemaker_document_id` INT NOT NULL,
  `data` LONGBLOB NULL,
  `data_large_file_id` INT NULL,
  PRIMARY KEY (`id_framemaker_inset`),
  KEY `ix_inset_framemaker` (`framemaker_document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_large_file` (
  `id_large_file` INT NOT NULL AUTO_INCREMENT,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_large_file`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_large_file_chunk` (
  `large_file_id` INT NOT NULL,
  `chunk_no` INT NOT NULL,
  `content` LONGBLOB NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`large_file_id`, `chunk_no`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_variable` (
  `id_variables` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  `description` TEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_variables`),
  UNIQUE KEY `uq_variable_name` (`name`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_variable_value` (
  `id_variable_value` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_variable_value`),
  KEY `ix_variable_value_name` (`name`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_variable_value_translation` (
  `variable_value_id` INT NOT NULL,
  `languages_short_id` VARCHAR(16) NOT NULL,
  `value` TEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`variable_value_id`, `languages_short_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_variable_value_set` (
  `id_document_variable_value_set` INT NOT NULL AUTO_INCREMENT,
  `document_id` INT NOT NULL,
  `isdefault` TINYINT NOT NULL DEFAULT 0,
  `name` VARCHAR(255) NULL,
  `description` TEXT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_document_variable_value_set`),
  KEY `ix_dvvs_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_variable_value_set_entry` (
  `id_variable_value_set_entry` INT NOT NULL AUTO_INCREMENT,
  `variable_value_id` INT NOT NULL,
  `document_variable_value_set_id` INT NOT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_variable_value_set_entry`),
  KEY `ix_vvse_set` (`document_variable_value_set_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_user` (
  `id_user` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  `password` VARCHAR(64) NOT NULL,
  `active` TINYINT NOT NULL DEFAULT 1,
  `privilege_id` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`id_user`),
  UNIQUE KEY `uq_user_name` (`name`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_stylesheet` (
  `id_stylesheet` INT NOT NULL AUTO_INCREMENT,
  `stylesheetName` VARCHAR(255) NULL,
  `xaml` LONGTEXT NULL,
  PRIMARY KEY (`id_stylesheet`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Stylesheets: style definitions, list styles and list settings of tbl_stylesheet (stylesheet_id);
-- a style definition or a list level refers to its property rows by style_*_id. One column a
-- member of the *StyleAttribute enum, the values as text.

CREATE TABLE `tbl_style_definition` (
  `id_style_definition` INT NOT NULL AUTO_INCREMENT,
  `stylesheet_id` INT NULL,
  `BasedOn_id` INT NULL,
  `LinkedStyle_id` INT NULL,
  `style_section_id` INT NULL,
  `style_span_id` INT NULL,
  `style_paragraph_id` INT NULL,
  `style_table_id` INT NULL,
  `style_tabelook_id` INT NULL,
  `style_tablecell_id` INT NULL,
  `style_tablerow_id` INT NULL,
  `style_definition_name` TEXT NULL,
  `BasedOnName` TEXT NULL,
  `ConditionalTableStylesCollection` TEXT NULL,
  `ConditionalTableStylesList` TEXT NULL,
  `Description` TEXT NULL,
  `DisplayName` TEXT NULL,
  `Document` TEXT NULL,
  `IsCustom` TEXT NULL,
  `IsDefault` TEXT NULL,
  `IsPrimary` TEXT NULL,
  `LinkedStyleName` TEXT NULL,
  `Name` TEXT NULL,
  `NextStyleName` TEXT NULL,
  `ParagraphStyle` TEXT NULL,
  `SpanStyle` TEXT NULL,
  `TableCellStyle` TEXT NULL,
  `TableRowStyle` TEXT NULL,
  `TableStyle` TEXT NULL,
  `Type` TEXT NULL,
  `UIPriority` TEXT NULL,
  `BasedOn` TEXT NULL,
  `LinkedStyle` TEXT NULL,
  `StyleId` TEXT NULL,
  `StyleType` TEXT NULL,
  `BasedOnStyleUniqueName` TEXT NULL,
  `LinkToUniqueName` TEXT NULL,
  `ParagraphStyleDef` TEXT NULL,
  `SpanStyleDef` TEXT NULL,
  `TableCellStyleDef` TEXT NULL,
  `TableRowStyleDef` TEXT NULL,
  `TableStyleDef` TEXT NULL,
  `UniqueName` TEXT NULL,
  PRIMARY KEY (`id_style_definition`),
  KEY `ix_style_definition_stylesheet` (`stylesheet_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_section` (
  `id_style_section` INT NOT NULL AUTO_INCREMENT,
  `ActualPageMargin` TEXT NULL,
  `EndnotesFirstNumber` TEXT NULL,
  `EndnotesNumberingFormat` TEXT NULL,
  `EndnotesNumberingRestartType` TEXT NULL,
  `FooterBottomMargin` TEXT NULL,
  `FootnotesFirstNumber` TEXT NULL,
  `FootnotesNumberingFormat` TEXT NULL,
  `FootnotesNumberingRestartType` TEXT NULL,
  `HasDifferentFirstPageHeaderFooter` TEXT NULL,
  `HasRevisions` TEXT NULL,
  `HeaderTopMargin` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `PageMargin` TEXT NULL,
  `PageOrientation` TEXT NULL,
  `PageSize` TEXT NULL,
  `PreviousSectionBreakType` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  PRIMARY KEY (`id_style_section`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_span` (
  `id_style_span` INT NOT NULL AUTO_INCREMENT,
  `BaselineAlignment` TEXT NULL,
  `FlowDirection` TEXT NULL,
  `FontFamily` TEXT NULL,
  `FontSize` TEXT NULL,
  `FontStyle` TEXT NULL,
  `FontWeight` TEXT NULL,
  `ForeColor` TEXT NULL,
  `HasRevisions` TEXT NULL,
  `HighlightColor` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `ParagraphSymbolStyleName` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `Strikethrough` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  `ThemeFontFamily` TEXT NULL,
  `ThemeForeColor` TEXT NULL,
  `ThemeForeColorShade` TEXT NULL,
  `ThemeForeColorTint` TEXT NULL,
  `ThemeUnderlineColor` TEXT NULL,
  `ThemeUnderlineColorShade` TEXT NULL,
  `ThemeUnderlineColorTint` TEXT NULL,
  `UnderlineColor` TEXT NULL,
  `UnderlineDecoration` TEXT NULL,
  `Decorations` TEXT NULL,
  `Foreground` TEXT NULL,
  PRIMARY KEY (`id_style_span`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_paragraph` (
  `id_style_paragraph` INT NOT NULL AUTO_INCREMENT,
  `AutomaticSpacingAfter` TEXT NULL,
  `AutomaticSpacingBefore` TEXT NULL,
  `Background` TEXT NULL,
  `FirstLineIndent` TEXT NULL,
  `FlowDirection` TEXT NULL,
  `HasRevisions` TEXT NULL,
  `IsLineBreakingRuleEnabled` TEXT NULL,
  `KeepLines` TEXT NULL,
  `LeftIndent` TEXT NULL,
  `LineSpacing` TEXT NULL,
  `LineSpacingType` TEXT NULL,
  `ListId` TEXT NULL,
  `ListLevel` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `OutlineLevel` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `RightIndent` TEXT NULL,
  `SpacingAfter` TEXT NULL,
  `SpacingBefore` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  `TextAlignment` TEXT NULL,
  `ThemeBackground` TEXT NULL,
  `ThemeFillShade` TEXT NULL,
  `ThemeFillTint` TEXT NULL,
  PRIMARY KEY (`id_style_paragraph`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_table` (
  `id_style_table` INT NOT NULL AUTO_INCREMENT,
  `Background` TEXT NULL,
  `Borders` TEXT NULL,
  `CellPadding` TEXT NULL,
  `CellSpacing` TEXT NULL,
  `ColumnBandSize` TEXT NULL,
  `FlowDirection` TEXT NULL,
  `HasRevisions` TEXT NULL,
  `HorizontalAlignment` TEXT NULL,
  `LayoutMode` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `PreferredWidth` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `RowBandSize` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  `TableIndent` TEXT NULL,
  `TableLook` TEXT NULL,
  `ThemeBackground` TEXT NULL,
  `ThemeFillShade` TEXT NULL,
  `ThemeFillTint` TEXT NULL,
  PRIMARY KEY (`id_style_table`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_tabelook` (
  `id_style_tabelook` INT NOT NULL AUTO_INCREMENT,
  `ApplyColumnBanding` TEXT NULL,
  `ApplyFirstColumn` TEXT NULL,
  `ApplyFirstRow` TEXT NULL,
  `ApplyLastColumn` TEXT NULL,
  `ApplyLastRow` TEXT NULL,
  `ApplyRowBanding` TEXT NULL,
  PRIMARY KEY (`id_style_tabelook`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_tablecell` (
  `id_style_tablecell` INT NOT NULL AUTO_INCREMENT,
  `Background` TEXT NULL,
  `Borders` TEXT NULL,
  `HasRevisions` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `Padding` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  `ThemeBackground` TEXT NULL,
  `ThemeFillShade` TEXT NULL,
  `ThemeFillTint` TEXT NULL,
  `VerticalAlignment` TEXT NULL,
  PRIMARY KEY (`id_style_tablecell`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_tablerow` (
  `id_style_tablerow` INT NOT NULL AUTO_INCREMENT,
  `HasRevisions` TEXT NULL,
  `Height` TEXT NULL,
  `OriginalProperties` TEXT NULL,
  `OriginalStyleName` TEXT NULL,
  `RevisionInfo` TEXT NULL,
  `Style` TEXT NULL,
  `StyleName` TEXT NULL,
  PRIMARY KEY (`id_style_tablerow`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_Liststyle` (
  `id_style_Liststyle` INT NOT NULL AUTO_INCREMENT,
  `stylesheet_id` INT NULL,
  `ID` TEXT NULL,
  `IsDefault` TEXT NULL,
  `NumStyleLink` TEXT NULL,
  `StyleLink` TEXT NULL,
  PRIMARY KEY (`id_style_Liststyle`),
  KEY `ix_style_Liststyle_stylesheet` (`stylesheet_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_listlevel` (
  `id_style_listlevel` INT NOT NULL AUTO_INCREMENT,
  `style_Liststyle_id` INT NULL,
  `style_span_id` INT NULL,
  `FontFamily` TEXT NULL,
  `FontWeight` TEXT NULL,
  `ForeColor` TEXT NULL,
  `HangingIndent` TEXT NULL,
  `Indent` TEXT NULL,
  `LevelText` TEXT NULL,
  `NumberingFormat` TEXT NULL,
  `StartingIndex` TEXT NULL,
  `StyleName` TEXT NULL,
  PRIMARY KEY (`id_style_listlevel`),
  KEY `ix_style_listlevel_style_Liststyle` (`style_Liststyle_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_style_listserializationdata` (
  `id_style_listserializationdata` INT NOT NULL AUTO_INCREMENT,
  `stylesheet_id` INT NULL,
  `ID` TEXT NULL,
  `NewListOnInsert` TEXT NULL,
  `StyleID` TEXT NULL,
  PRIMARY KEY (`id_style_listserializationdata`),
  KEY `ix_style_listserializationdata_stylesheet` (`stylesheet_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_design` (
  `id_design` VARCHAR(255) NOT NULL,
  `xaml` LONGTEXT NULL,
  `notes` TEXT NULL,
  PRIMARY KEY (`id_design`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_document_has_tbl_design` (
  `document_id` INT NOT NULL,
  `design_id` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`document_id`, `design_id`),
  KEY `ix_dhdesign_design` (`design_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_externesdocument` (
  `id_externesdocument` INT NOT NULL AUTO_INCREMENT,
  `user_id` INT NULL,
  `name` VARCHAR(255) NULL,
  `data` LONGBLOB NULL,
  `category_id` INT NULL,
  `commentary` TEXT NULL,
  `language_short_id` VARCHAR(16) NULL,
  `statistic_id` INT NULL,
  PRIMARY KEY (`id_externesdocument`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_pdf_document` (
  `id_pdf_document` INT NOT NULL AUTO_INCREMENT,
  `document_id` INT NOT NULL,
  `name` VARCHAR(255) NULL,
  `data` LONGBLOB NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_pdf_document`),
  KEY `ix_pdf_document_document` (`document_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_variant` (
  `id_variant` INT NOT NULL AUTO_INCREMENT,
  `name` VARCHAR(255) NOT NULL,
  PRIMARY KEY (`id_variant`),
  UNIQUE KEY `uq_variant_name` (`name`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_statistic` (
  `id_statistic` INT NOT NULL AUTO_INCREMENT,
  `lastchangeuser_id` INT NULL,
  `creationdate` DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
  `lastchange` DATETIME NULL,
  PRIMARY KEY (`id_statistic`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `tbl_database_statistics` (
  `id_database_statistics` INT NOT NULL,
  `numberOfCurrentTargetlanguages` INT NULL,
  `numberOfNewDocuments_DuringLastYear` INT NULL,
  `characterSumOfNewMainLanguageSpans_DuringLastYear` BIGINT NULL,
  `numberOfNewMainLanguageSpans_DuringLastYear` INT NULL,
  `numberOfMainLanguageSpans_Overall` INT NULL,
  `numberOfNewPages_DuringLastYear` DOUBLE NULL,
  `pagesMainLanguage_Overall` DOUBLE NULL,
  `pagesMainLanguage_Translated_Overall` DOUBLE NULL,
  `translationPercentage` DOUBLE NULL,
  `publishedPages_DuringLastYear` DOUBLE NULL,
  `reusageRate` DOUBLE NULL,
  `pages_overall` DOUBLE NULL,
  `spanCount_overall` INT NULL,
  `documents_overall` INT NULL,
  `created_on` TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
  `modified_on` TIMESTAMP NULL DEFAULT NULL ON UPDATE CURRENT_TIMESTAMP,
  PRIMARY KEY (`id_database_statistics`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Views
CREATE VIEW `view_tbl_document_has_tbl_translation_set` AS
  SELECT docpara.document_id, parats.translation_id, docpara.paranum * 1000 + parats.pos AS pos
  FROM tbl_document_has_tbl_paragraph docpara
  INNER JOIN tbl_paragraph_has_tbl_translation_set parats ON parats.paraunique = docpara.paraunique;

-- Stored procedures (WriteTranslationCommands: parameters by name, _Style_ = one per StyleAttribute)
DELIMITER $$
CREATE PROCEDURE `AddStyleToSet`(
  IN `styleSetId` INT,
  IN `FormatStartIndex` INT,
  IN `FormatLength` INT,
  IN `StyleName` TEXT,
  IN `FontWeight` TEXT,
  IN `BaselineAlignment` TEXT,
  IN `FontFamily` TEXT,
  IN `FontSize` TEXT,
  IN `FontStyle` TEXT,
  IN `ForeColor` TEXT,
  IN `HighlightColor` TEXT,
  IN `Strikethrough` TEXT,
  IN `UnderlineDecoration` TEXT,
  IN `MarkerIds` TEXT,
  IN `XRefId` TEXT,
  IN `HyperlinkUrl` TEXT,
  IN `picture_set_id` INT,
  IN `PictureWidth` TEXT,
  IN `PictureHeight` TEXT,
  IN `FieldCode` TEXT,
  IN `FieldValue` TEXT,
  IN `HLTextOnly` TEXT,
  IN `Spacing` TEXT,
  IN `FootNoteId` TEXT,
  IN `CommentIds` TEXT,
  IN `variable_name` TEXT,
  IN `CaptionStyle` TEXT,
  IN `PictureFormatXPosType` TEXT,
  IN `PictureStyle` TEXT,
  IN `BackgroundColor` TEXT,
  IN `CharacterSpacing` TEXT,
  IN `Comment` TEXT,
  IN `CommentId` TEXT,
  IN `DisplayType` TEXT,
  IN `FieldHash` TEXT,
  IN `FontColor` TEXT,
  IN `FootNote` TEXT,
  IN `Hyperlink` TEXT,
  IN `ImageHash` TEXT,
  IN `IsOblique` TEXT,
  IN `MD_Status` TEXT,
  IN `Marker` TEXT,
  IN `MoveIds` TEXT,
  IN `OwnCommentId` TEXT,
  IN `Picture` TEXT,
  IN `SpaceType` TEXT,
  IN `TextColor` TEXT,
  IN `TextDecorations` TEXT,
  IN `TextPosition` TEXT,
  IN `Typeface` TEXT,
  IN `VariableHash` TEXT,
  IN `XRef` TEXT,
  IN `XrefHash` TEXT)
BEGIN
  INSERT INTO tbl_style (style_set_id, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`) VALUES (styleSetId, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`);
END$$

CREATE PROCEDURE `AddNewTranslation`(
  IN `spanId` INT,
  OUT `styleSetId` INT,
  INOUT `translationId` INT)
BEGIN
  IF translationId IS NULL OR translationId <= 0 THEN
    INSERT INTO tbl_translation_set (created_on) VALUES (NULL);
    SET translationId = LAST_INSERT_ID();
  END IF;
  INSERT INTO tbl_style_set (span_id, translation_id, created_on) VALUES (spanId, translationId, NULL);
  SET styleSetId = LAST_INSERT_ID();
END$$

CREATE PROCEDURE `AddNewTranslationStyle`(
  IN `spanId` INT,
  IN `FormatStartIndex` INT,
  IN `FormatLength` INT,
  IN `StyleName` TEXT,
  IN `FontWeight` TEXT,
  IN `BaselineAlignment` TEXT,
  IN `FontFamily` TEXT,
  IN `FontSize` TEXT,
  IN `FontStyle` TEXT,
  IN `ForeColor` TEXT,
  IN `HighlightColor` TEXT,
  IN `Strikethrough` TEXT,
  IN `UnderlineDecoration` TEXT,
  IN `MarkerIds` TEXT,
  IN `XRefId` TEXT,
  IN `HyperlinkUrl` TEXT,
  IN `picture_set_id` INT,
  IN `PictureWidth` TEXT,
  IN `PictureHeight` TEXT,
  IN `FieldCode` TEXT,
  IN `FieldValue` TEXT,
  IN `HLTextOnly` TEXT,
  IN `Spacing` TEXT,
  IN `FootNoteId` TEXT,
  IN `CommentIds` TEXT,
  IN `variable_name` TEXT,
  IN `CaptionStyle` TEXT,
  IN `PictureFormatXPosType` TEXT,
  IN `PictureStyle` TEXT,
  IN `BackgroundColor` TEXT,
  IN `CharacterSpacing` TEXT,
  IN `Comment` TEXT,
  IN `CommentId` TEXT,
  IN `DisplayType` TEXT,
  IN `FieldHash` TEXT,
  IN `FontColor` TEXT,
  IN `FootNote` TEXT,
  IN `Hyperlink` TEXT,
  IN `ImageHash` TEXT,
  IN `IsOblique` TEXT,
  IN `MD_Status` TEXT,
  IN `Marker` TEXT,
  IN `MoveIds` TEXT,
  IN `OwnCommentId` TEXT,
  IN `Picture` TEXT,
  IN `SpaceType` TEXT,
  IN `TextColor` TEXT,
  IN `TextDecorations` TEXT,
  IN `TextPosition` TEXT,
  IN `Typeface` TEXT,
  IN `VariableHash` TEXT,
  IN `XRef` TEXT,
  IN `XrefHash` TEXT,
  OUT `styleSetId` INT,
  INOUT `translationId` INT)
BEGIN
  IF translationId IS NULL OR translationId <= 0 THEN
    INSERT INTO tbl_translation_set (created_on) VALUES (NULL);
    SET translationId = LAST_INSERT_ID();
  END IF;
  INSERT INTO tbl_style_set (span_id, translation_id, created_on) VALUES (spanId, translationId, NULL);
  SET styleSetId = LAST_INSERT_ID();
  INSERT INTO tbl_style (style_set_id, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`) VALUES (styleSetId, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`);
END$$

CREATE PROCEDURE `AddOrChangeSpan`(
  IN `span` MEDIUMTEXT,
  IN `langShort` VARCHAR(16),
  IN `characters` INT,
  IN `words` INT,
  IN `crc32` VARCHAR(16),
  IN `overrideBlock` TINYINT,
  INOUT `spanId` INT,
  INOUT `styleSetId` INT,
  INOUT `translationId` INT)
BEGIN
  IF spanId IS NULL OR spanId <= 0 THEN
    INSERT INTO tbl_span (span, languages_short_id, characters, words, crc32, created_on)
      VALUES (span, langShort, characters, words, crc32, NULL);
    SET spanId = LAST_INSERT_ID();
  ELSE
    IF NOT IFNULL(overrideBlock, 0) AND EXISTS (SELECT 1 FROM tbl_span_has_tbl_status spsta
        INNER JOIN tbl_status sta ON sta.id_status = spsta.status_id AND sta.blocked = 1 WHERE spsta.span_id = spanId) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The span is blocked: it is changed only with overrideBlock';
    END IF;
    UPDATE tbl_span SET tbl_span.span = span, languages_short_id = langShort, tbl_span.characters = characters,
      tbl_span.words = words, tbl_span.crc32 = crc32 WHERE id_span = spanId;
  END IF;
  IF translationId IS NULL OR translationId <= 0 THEN
    INSERT INTO tbl_translation_set (created_on) VALUES (NULL);
    SET translationId = LAST_INSERT_ID();
  END IF;
  IF styleSetId IS NULL OR styleSetId <= 0 THEN
    INSERT INTO tbl_style_set (span_id, translation_id, created_on) VALUES (spanId, translationId, NULL);
    SET styleSetId = LAST_INSERT_ID();
  ELSE
    UPDATE tbl_style_set SET span_id = spanId, translation_id = translationId WHERE id_style_set = styleSetId;
  END IF;
END$$

CREATE PROCEDURE `AddNewSpanAndStyle`(
  IN `span` MEDIUMTEXT,
  IN `langShort` VARCHAR(16),
  IN `characters` INT,
  IN `words` INT,
  IN `crc32` VARCHAR(16),
  IN `overrideBlock` TINYINT,
  IN `FormatStartIndex` INT,
  IN `FormatLength` INT,
  IN `StyleName` TEXT,
  IN `FontWeight` TEXT,
  IN `BaselineAlignment` TEXT,
  IN `FontFamily` TEXT,
  IN `FontSize` TEXT,
  IN `FontStyle` TEXT,
  IN `ForeColor` TEXT,
  IN `HighlightColor` TEXT,
  IN `Strikethrough` TEXT,
  IN `UnderlineDecoration` TEXT,
  IN `MarkerIds` TEXT,
  IN `XRefId` TEXT,
  IN `HyperlinkUrl` TEXT,
  IN `picture_set_id` INT,
  IN `PictureWidth` TEXT,
  IN `PictureHeight` TEXT,
  IN `FieldCode` TEXT,
  IN `FieldValue` TEXT,
  IN `HLTextOnly` TEXT,
  IN `Spacing` TEXT,
  IN `FootNoteId` TEXT,
  IN `CommentIds` TEXT,
  IN `variable_name` TEXT,
  IN `CaptionStyle` TEXT,
  IN `PictureFormatXPosType` TEXT,
  IN `PictureStyle` TEXT,
  IN `BackgroundColor` TEXT,
  IN `CharacterSpacing` TEXT,
  IN `Comment` TEXT,
  IN `CommentId` TEXT,
  IN `DisplayType` TEXT,
  IN `FieldHash` TEXT,
  IN `FontColor` TEXT,
  IN `FootNote` TEXT,
  IN `Hyperlink` TEXT,
  IN `ImageHash` TEXT,
  IN `IsOblique` TEXT,
  IN `MD_Status` TEXT,
  IN `Marker` TEXT,
  IN `MoveIds` TEXT,
  IN `OwnCommentId` TEXT,
  IN `Picture` TEXT,
  IN `SpaceType` TEXT,
  IN `TextColor` TEXT,
  IN `TextDecorations` TEXT,
  IN `TextPosition` TEXT,
  IN `Typeface` TEXT,
  IN `VariableHash` TEXT,
  IN `XRef` TEXT,
  IN `XrefHash` TEXT,
  OUT `styleSetId` INT,
  OUT `spanId` INT,
  INOUT `translationId` INT)
BEGIN
  INSERT INTO tbl_span (span, languages_short_id, characters, words, crc32, created_on)
    VALUES (span, langShort, characters, words, crc32, NULL);
  SET spanId = LAST_INSERT_ID();
  IF translationId IS NULL OR translationId <= 0 THEN
    INSERT INTO tbl_translation_set (created_on) VALUES (NULL);
    SET translationId = LAST_INSERT_ID();
  END IF;
  INSERT INTO tbl_style_set (span_id, translation_id, created_on) VALUES (spanId, translationId, NULL);
  SET styleSetId = LAST_INSERT_ID();
  INSERT INTO tbl_style (style_set_id, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`) VALUES (styleSetId, `FormatStartIndex`, `FormatLength`, `StyleName`, `FontWeight`, `BaselineAlignment`, `FontFamily`, `FontSize`, `FontStyle`, `ForeColor`, `HighlightColor`, `Strikethrough`, `UnderlineDecoration`, `MarkerIds`, `XRefId`, `HyperlinkUrl`, `picture_set_id`, `PictureWidth`, `PictureHeight`, `FieldCode`, `FieldValue`, `HLTextOnly`, `Spacing`, `FootNoteId`, `CommentIds`, `variable_name`, `CaptionStyle`, `PictureFormatXPosType`, `PictureStyle`, `BackgroundColor`, `CharacterSpacing`, `Comment`, `CommentId`, `DisplayType`, `FieldHash`, `FontColor`, `FootNote`, `Hyperlink`, `ImageHash`, `IsOblique`, `MD_Status`, `Marker`, `MoveIds`, `OwnCommentId`, `Picture`, `SpaceType`, `TextColor`, `TextDecorations`, `TextPosition`, `Typeface`, `VariableHash`, `XRef`, `XrefHash`);
END$$

DELIMITER ;

-- Content: the version that the code checks, the settings row, segmentation by paragraph
INSERT INTO tbl_version_database (versionnumber) VALUES (100088);
INSERT INTO tbl_database_settings (id_database, large_file_chunk_size) VALUES (UUID(), 1048576);
INSERT INTO tbl_segmentation (segmentation) VALUES (0);
