-- Stands in for the real server's Oracle schema: every table and column the client's SQL names (MariaDB, sql_mode=ORACLE),
-- the Oracle functions it calls that MariaDB lacks, and an administrator (admin/admin) whose role holds every permission code.
set sql_mode = 'ORACLE';
create table ixderex.t_order (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `create_date` datetime,
  `des` varchar(100),
  `distribute_number` varchar(100),
  `distribute_provider` varchar(100),
  `express_model_code` varchar(100),
  `memo` text,
  `order_id` bigint,
  `outbound_time` datetime,
  `refer_no` varchar(100),
  `sign_date` datetime,
  `source` varchar(100),
  `status` decimal(20,4),
  `total_amount` decimal(20,4),
  `tracking_num` varchar(100),
  `tracking_number` varchar(100),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100),
  `weight` decimal(20,4)
);
create table ixderex.t_tracking_item (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `days` decimal(20,4),
  `depot_code` varchar(100),
  `distribute_number` varchar(100),
  `distribute_provider` varchar(100),
  `info` text,
  `insurance` decimal(20,4),
  `insuraned` decimal(20,4),
  `local_info` text,
  `location` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `oper_memo` text,
  `order_id` bigint,
  `other_fee` decimal(20,4),
  `out_date` datetime,
  `quantity` decimal(20,4),
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `refer_no` varchar(100),
  `response` text,
  `ship_fee` decimal(20,4),
  `sign_date` datetime,
  `sku` varchar(100),
  `source` varchar(100),
  `standard_info` text,
  `standard_location` varchar(100),
  `status` decimal(20,4),
  `status_payment` varchar(100),
  `time` datetime,
  `tracking_network` varchar(100),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100),
  `weight` decimal(20,4)
);
create table t_area (
  id bigint not null auto_increment primary key,
  `area_id` bigint,
  `area_name` varchar(100),
  `charged_mark` varchar(100),
  `code` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `description` text,
  `discount` decimal(20,4),
  `estimated_time` varchar(100),
  `length_limit` decimal(20,4),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `price_id` bigint,
  `status` decimal(20,4),
  `volume_limit` decimal(20,4),
  `volumetric_method` decimal(20,4),
  `weight_limit` decimal(20,4)
);
create table t_bill_warehousing_fee_item (
  id bigint not null auto_increment primary key,
  `item_id` bigint,
  `memo` text,
  `quantity` decimal(20,4),
  `sku` varchar(100),
  `sku_age` varchar(100),
  `status` decimal(20,4),
  `volume` decimal(20,4),
  `weight` decimal(20,4)
);
create table t_cache_amount (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `pay_account` varchar(100),
  `update_date` datetime
);
create table t_category (
  id bigint not null auto_increment primary key,
  `category_cnname` varchar(100),
  `category_id` bigint,
  `parent_id` bigint
);
create table t_charge (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `deadline` datetime,
  `description` text,
  `fee` decimal(20,4),
  `feedback` varchar(100),
  `file_id` bigint,
  `file_name` varchar(100),
  `height` decimal(20,4),
  `length` decimal(20,4),
  `manager` varchar(100),
  `manager_name` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `num` varchar(100),
  `oper_memo` text,
  `pieces` decimal(20,4),
  `principal` varchar(100),
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `scale_weight` decimal(20,4),
  `service_provider_id` bigint,
  `service_type_id` bigint,
  `sku` varchar(100),
  `solution` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `type` decimal(20,4),
  `urgency` decimal(20,4),
  `volumetric_weight` decimal(20,4),
  `waybill_num` varchar(100),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_client (
  id bigint not null auto_increment primary key,
  `address` text,
  `auth_id` bigint,
  `city` varchar(100),
  `clientid` decimal(20,4),
  `clientname` varchar(100),
  `cost_name` varchar(100),
  `country` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `credit_limit` decimal(20,4),
  `credit_status` decimal(20,4),
  `email` varchar(100),
  `fax` varchar(100),
  `feature` text,
  `manager_name` varchar(100),
  `memo` text,
  `mobile_phone` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `msn` varchar(100),
  `name` varchar(100),
  `order_id` bigint,
  `paydays` decimal(20,4),
  `print_pick` decimal(20,4),
  `province` varchar(100),
  `qq` varchar(100),
  `remaining_amount` decimal(20,4),
  `service_user_name` varchar(100),
  `settlement_mode` varchar(100),
  `settler_name` varchar(100),
  `skype` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `telephone` varchar(100),
  `type` decimal(20,4),
  `wechat` varchar(100)
);
create table t_client_bill (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_amount` decimal(20,4),
  `bill_date` datetime,
  `bill_num` varchar(100),
  `bill_type` varchar(100),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `depot_code` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `payment_status` decimal(20,4),
  `status` decimal(20,4),
  `waybill_num` varchar(100)
);
create table t_client_bill_item (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `base_fee` decimal(20,4),
  `bill_id` bigint,
  `check_fee` decimal(20,4),
  `des` varchar(100),
  `fuel_fee` decimal(20,4),
  `insurance` decimal(20,4),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `non_standard_fee` decimal(20,4),
  `other_fee` decimal(20,4),
  `pack_fee` decimal(20,4),
  `payment_method` decimal(20,4),
  `pick_fee` decimal(20,4),
  `remote_fee` decimal(20,4),
  `ship_fee` decimal(20,4),
  `status` decimal(20,4),
  `tariff_fee` decimal(20,4),
  `transfer_num` varchar(100),
  `type` decimal(20,4),
  `waybill_num` varchar(100),
  `weight` decimal(20,4)
);
create table t_client_bill_processing (
  id bigint not null auto_increment primary key,
  `bill_date` datetime,
  `bill_id` bigint,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `type` decimal(20,4)
);
create table t_client_bill_receivable (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_id` bigint,
  `description` text,
  `pay_account` varchar(100),
  `pay_type` varchar(100),
  `remainamount` varchar(100)
);
create table t_client_bill_warehousing_fee (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `quantity` decimal(20,4),
  `sku` varchar(100),
  `sku_age` varchar(100),
  `sku_age_range` varchar(100),
  `status` decimal(20,4),
  `volume` decimal(20,4),
  `warehousing_fee_date` datetime
);
create table t_client_contract (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `begin_time` datetime,
  `client_id` bigint,
  `contract_id` bigint,
  `create_date` datetime,
  `end_date` datetime,
  `end_time` datetime,
  `file_id` bigint,
  `memo` text,
  `qualified_amount` decimal(20,4),
  `sign_address` text,
  `sign_date` datetime,
  `start_date` datetime,
  `title` varchar(100)
);
create table t_client_contract_item_g (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_contract_id` bigint,
  `memo` text,
  `periods` decimal(20,4),
  `ref_num` varchar(100),
  `status` decimal(20,4)
);
create table t_client_contract_item_p (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_contract_id` bigint,
  `memo` text,
  `periods` decimal(20,4),
  `ref_num` varchar(100),
  `status` decimal(20,4)
);
create table t_client_discount (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `discount0` decimal(20,4),
  `discount1` decimal(20,4),
  `discount2` decimal(20,4),
  `express_model_id` bigint,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `special_discount` varchar(100),
  `status` decimal(20,4)
);
create table t_client_payment (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `auto_pay` decimal(20,4),
  `bill_type` varchar(100),
  `client_id` bigint,
  `pay_account` varchar(100),
  `status` decimal(20,4)
);
create table t_client_price (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `express_model_id` bigint,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `price_id` bigint,
  `status` decimal(20,4)
);
create table t_compensation (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `type` decimal(20,4),
  `waybill_num` varchar(100)
);
create table t_config (
  id bigint not null auto_increment primary key,
  `key` varchar(100),
  `value` text
);
create table t_contract (
  id bigint not null auto_increment primary key,
  `amount_max` varchar(100),
  `amount_min` varchar(100),
  `name` varchar(100),
  `periods_g` varchar(100),
  `periods_p` varchar(100),
  `rate` decimal(20,4)
);
create table t_cost_budget (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `cost_name` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `order_id` bigint
);
create table t_cost_config (
  id bigint not null auto_increment primary key,
  `cost_formula` text,
  `name` varchar(100),
  `price_id` bigint,
  `service_type_id` bigint,
  `type` decimal(20,4)
);
create table t_country (
  id bigint not null auto_increment primary key,
  `cname` varchar(100),
  `code` varchar(100)
);
create table t_currency (
  id bigint not null auto_increment primary key,
  `exchange_rate` decimal(20,4),
  `name` varchar(100)
);
create table t_depot (
  id bigint not null auto_increment primary key,
  `code` varchar(100),
  `country` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `status` decimal(20,4)
);
create table t_des (
  id bigint not null auto_increment primary key,
  `alias` varchar(100),
  `code` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `phone_expression` text,
  `postcode` varchar(100),
  `postcode_expression` text,
  `status` decimal(20,4)
);
create table t_des_alias (
  id bigint not null auto_increment primary key,
  `alias` varchar(100),
  `des_id` bigint
);
create table t_des_postcode (
  id bigint not null auto_increment primary key,
  `alias` varchar(100),
  `code` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `des_id` bigint,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `phone_expression` text,
  `postcode` varchar(100),
  `postcode_expression` text,
  `status` decimal(20,4)
);
create table t_express_model (
  id bigint not null auto_increment primary key,
  `code` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `depot_code` varchar(100),
  `express_model_group` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `position` decimal(20,4),
  `price_list_id` bigint,
  `price_rule` varchar(100),
  `published` decimal(20,4),
  `service_type_id` bigint,
  `status` decimal(20,4),
  `support_site` varchar(100),
  `tracking_network` varchar(100),
  `type` decimal(20,4)
);
-- the stand-in's own file storage: uploads, served back at server.file.url + "/" + id
create table t_file (
  id varchar(32) not null primary key,
  `name` varchar(200),
  `content` longblob,
  `create_date` datetime
);
create table t_fund_account (
  id bigint not null auto_increment primary key,
  `account` varchar(100),
  `account_remark` text,
  `alias` varchar(100),
  `bank_name` varchar(100),
  `description` text,
  `memo` text,
  `name` varchar(100),
  `remark` text,
  `status` decimal(20,4),
  `type` decimal(20,4)
);
create table t_goods (
  id bigint not null auto_increment primary key,
  `charged` decimal(20,4),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `declare_value` decimal(20,4),
  `goods_cn_name` varchar(100),
  `goods_dir` varchar(100),
  `goods_en_name` varchar(100),
  `goods_img` varchar(100),
  `goods_url` text,
  `group_id` bigint,
  `height` decimal(20,4),
  `hs_code` varchar(100),
  `length` decimal(20,4),
  `mark` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `param` text,
  `receive_qty` decimal(20,4),
  `send_qty` decimal(20,4),
  `sku` varchar(100),
  `status` decimal(20,4),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_goods_group (
  id bigint not null auto_increment primary key,
  `category_id` bigint
);
create table t_group_activity (
  id bigint not null auto_increment primary key,
  `begin_time` datetime,
  `create_date` datetime,
  `create_user` varchar(100),
  `end_time` datetime,
  `group_name` varchar(100),
  `group_price` decimal(20,4),
  `status` decimal(20,4),
  `weight_limit` decimal(20,4)
);
create table t_group_activity_item (
  id bigint not null auto_increment primary key,
  `category_name` varchar(100),
  `group_activity_id` bigint,
  `group_activity_item_id` bigint,
  `group_participate_id` bigint,
  `height` decimal(20,4),
  `image` varchar(100),
  `length` decimal(20,4),
  `quantity` decimal(20,4),
  `value` decimal(20,4),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_group_participate (
  id bigint not null auto_increment primary key,
  `contact` varchar(100),
  `contact_tel` varchar(100),
  `create_date` datetime,
  `group_activity_id` bigint,
  `manager_name` varchar(100),
  `name` varchar(100),
  `status` decimal(20,4)
);
create table t_group_participate_item (
  id bigint not null auto_increment primary key,
  `category_name` varchar(100),
  `group_activity_id` bigint,
  `group_activity_item_id` bigint,
  `group_participate_id` bigint,
  `height` decimal(20,4),
  `length` decimal(20,4),
  `manager_name` varchar(100),
  `numberofgroupbuyers` varchar(100),
  `quantity` decimal(20,4),
  `value` decimal(20,4),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_inventory (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `depot_code` varchar(100),
  `depot_modify_date` datetime,
  `depot_qty` decimal(20,4),
  `goods_id` bigint,
  `height` decimal(20,4),
  `inbound_qty` decimal(20,4),
  `inferior_qty` decimal(20,4),
  `length` decimal(20,4),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `outbound_qty` decimal(20,4),
  `pre_quantity` varchar(100),
  `quantity` decimal(20,4),
  `status` decimal(20,4),
  `warning_lower` varchar(100),
  `warning_upper` varchar(100),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_inventory_change (
  id bigint not null auto_increment primary key,
  `inventory_id` bigint,
  `quantity` decimal(20,4),
  `sys_date` datetime,
  `type` varchar(50)
);
create table t_inventory_down_detail (
  id bigint not null auto_increment primary key,
  `down_id` bigint,
  `from_id` bigint,
  `from_quantity` decimal(20,4)
);
create table t_inventory_freeze (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `inventory_id` bigint,
  `ratio` decimal(20,4),
  `shift_date` datetime,
  `type` decimal(20,4)
);
create table t_inventory_history (
  id bigint not null auto_increment primary key,
  `inventory_id` bigint,
  `depot_code` varchar(100),
  `goods_id` bigint,
  `in_qty` decimal(20,4),
  `out_qty` decimal(20,4),
  `quantity` decimal(20,4),
  `waybill_num` varchar(100),
  `create_date` datetime
);
create table t_label (
  id bigint not null auto_increment primary key,
  `name` varchar(100),
  `template_config` varchar(100),
  `template_file` text,
  `template_file_length` decimal(20,4),
  `type` decimal(20,4)
);
create table t_log (
  id bigint not null auto_increment primary key,
  `content` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `ref_id` bigint,
  `source` varchar(100)
);
create table t_order (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `create_date` datetime,
  `des` varchar(100),
  `express_model_code` varchar(100),
  `sign_date` datetime,
  `status` decimal(20,4),
  `total_amount` decimal(20,4),
  `tracking_num` varchar(100),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100),
  `weight` decimal(20,4)
);
create table t_order_activity (
  id bigint not null auto_increment primary key,
  `activity_type` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `place` varchar(100),
  `waybill_num` varchar(100)
);
create table t_order_forward (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `client_number` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `depot_code` varchar(100),
  `insurance` decimal(20,4),
  `insuraned` decimal(20,4),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `oper_memo` text,
  `order_id` bigint,
  `other_fee` decimal(20,4),
  `out_date` datetime,
  `quantity` decimal(20,4),
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `refer_no` varchar(100),
  `request` text,
  `request_time` datetime,
  `send_order_id` bigint,
  `ship_fee` decimal(20,4),
  `sign_date` datetime,
  `sku` varchar(100),
  `source` varchar(100),
  `status` varchar(100),
  `status_fail` varchar(100),
  `status_payment` varchar(100),
  `status_ship` varchar(100),
  `time` datetime,
  `transfer_num` varchar(100),
  `waybill_num` varchar(100)
);
create table t_order_image (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `image_id` varchar(32),
  `order_id` bigint
);
create table t_order_pre (
  id bigint not null auto_increment primary key,
  `order_id` bigint
);
create table t_order_problem (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `deadline` datetime,
  `description` text,
  `express_model_code` varchar(100),
  `fee` decimal(20,4),
  `feedback` varchar(100),
  `manager` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `principal` varchar(100),
  `solution` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `type` decimal(20,4),
  `urgency` decimal(20,4),
  `waybill_num` varchar(100)
);
create table t_order_problem_att (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `create_date` datetime,
  `create_user` varchar(100),
  `deadline` datetime,
  `description` text,
  `fee` decimal(20,4),
  `feedback` varchar(100),
  `file_id` varchar(32),
  `file_name` varchar(100),
  `height` decimal(20,4),
  `length` decimal(20,4),
  `manager` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `num` varchar(100),
  `oper_memo` text,
  `pieces` decimal(20,4),
  `principal` varchar(100),
  `problem_id` bigint,
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `scale_weight` decimal(20,4),
  `service_provider_id` bigint,
  `service_type_id` bigint,
  `sku` varchar(100),
  `solution` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `type` decimal(20,4),
  `urgency` decimal(20,4),
  `volumetric_weight` decimal(20,4),
  `waybill_num` varchar(100),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_order_track (
  id bigint not null auto_increment primary key,
  `client_number` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `info` text,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `place` varchar(100),
  `pos` varchar(100),
  `send_order_id` bigint,
  `source` varchar(100),
  `status` decimal(20,4),
  `time` datetime
) auto_increment = 1000000001; -- apart from t_tracking_item's ids: /tracking/delete is sent ids of either
create table t_organization (
  id bigint not null auto_increment primary key,
  `address` text,
  `alias` varchar(100),
  `contact` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `phone` varchar(100),
  `status` decimal(20,4),
  `type` decimal(20,4)
);
create table t_package (
  id bigint not null auto_increment primary key,
  `info` text,
  `memo` text,
  `place` varchar(100),
  `receive_qty` decimal(20,4),
  `response` text,
  `sendin_order_id` bigint,
  `shipping_num` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `time` datetime,
  `transport_num` varchar(100)
);
create table t_package_detail (
  id bigint not null auto_increment primary key,
  `goods_id` bigint,
  `info` text,
  `memo` text,
  `package_id` bigint,
  `place` varchar(100),
  `quantity` decimal(20,4),
  `receive_qty` decimal(20,4),
  `response` text,
  `send_qty` decimal(20,4),
  `sendin_order_id` bigint,
  `sendin_packing_id` bigint,
  `shipping_num` varchar(100),
  `sku` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `time` datetime,
  `transport_num` varchar(100)
);
create table t_permition (
  id bigint not null auto_increment primary key,
  `code` varchar(100),
  `description` text,
  `name` varchar(100),
  `pcode` varchar(100)
);
create table t_price (
  id bigint not null auto_increment primary key,
  `check_fee` decimal(20,4),
  `create_date` datetime,
  `create_user` varchar(100),
  `customs_fee` decimal(20,4),
  `discount` decimal(20,4),
  `fuel_fee` decimal(20,4),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `other_fee` decimal(20,4),
  `pack_fee` decimal(20,4),
  `pick_fee` decimal(20,4),
  `ship_fee` decimal(20,4),
  `status` decimal(20,4),
  `type` decimal(20,4)
);
create table t_price_item (
  id bigint not null auto_increment primary key,
  `area_id` bigint,
  `begin_weight` decimal(20,4),
  `cargo_type` decimal(20,4),
  `end_weight` decimal(20,4),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `price` decimal(20,4),
  `price_id` bigint,
  `price_type` decimal(20,4),
  `unit_price` decimal(20,4),
  `unit_weight` decimal(20,4)
);
create table t_product_channel (
  id bigint not null auto_increment primary key,
  `code` varchar(100),
  `name` varchar(100)
);
create table t_provider_api (
  id bigint not null auto_increment primary key,
  `code` varchar(100),
  `name` varchar(100),
  `type` varchar(100),
  `properties` text
);
create table t_receipt (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `status` decimal(20,4)
);
create table t_role (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `description` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `permission` text,
  `status` decimal(20,4)
);
create table t_sendin_order (
  id bigint not null auto_increment primary key,
  `check_in_site` varchar(100),
  `client_id` bigint,
  `contact` varchar(100),
  `contact_tel` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `depot_code` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `out_date` datetime,
  `provider` varchar(100),
  `shipping_num` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `transfer_num` varchar(100),
  `transport_mode` varchar(100),
  `transport_num` varchar(100),
  `transport_param` text,
  `warehouse_id` bigint,
  `waybill_num` varchar(100),
  `weight_pram` text
);
create table t_sendin_packing_detail (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `goods_id` bigint,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `package_id` bigint,
  `quantity` decimal(20,4),
  `receive_qty` decimal(20,4),
  `send_qty` decimal(20,4),
  `sendin_packing_id` bigint,
  `sku` varchar(100),
  `status` decimal(20,4)
);
create table t_sendin_packing_list (
  id bigint not null auto_increment primary key,
  `box_no` varchar(100),
  `height` decimal(20,4),
  `length` decimal(20,4),
  `package_id` bigint,
  `receive_qty` decimal(20,4),
  `send_qty` decimal(20,4),
  `sendin_order_id` bigint,
  `sku` varchar(100),
  `weight` decimal(20,4),
  `width` decimal(20,4)
);
create table t_sendin_processing (
  id bigint not null auto_increment primary key,
  `box_no` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `sendin_order_id` bigint
);
create table t_sendin_scan_detail (
  id bigint not null auto_increment primary key,
  `goods_id` bigint,
  `quantity` decimal(20,4),
  `sendin_scan_id` bigint
);
create table t_sendin_scan_list (
  id bigint not null auto_increment primary key,
  `box_no` varchar(100),
  `sendin_order_id` bigint,
  `status` decimal(20,4)
);
create table t_sendout_item (
  id bigint not null auto_increment primary key,
  `goods_id` bigint,
  `quantity` decimal(20,4),
  `sendout_order_id` bigint,
  `sku` varchar(100),
  `status` decimal(20,4),
  `weight` decimal(20,4)
);
create table t_sendout_order (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `base_fee` decimal(20,4),
  `bill_id` bigint,
  `bill_num` varchar(100),
  `billing_check` varchar(100),
  `check_fee` decimal(20,4),
  `check_fee_old` varchar(100),
  `client_id` bigint,
  `client_number` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `currency` varchar(100),
  `deadline` datetime,
  `depot_code` varchar(100),
  `depot_modify_date` datetime,
  `des` varchar(100),
  `description` text,
  `discount` decimal(20,4),
  `discount_old` varchar(100),
  `dispatch_number` varchar(100),
  `distribute_number` varchar(100),
  `distribute_provider` varchar(100),
  `exchange_rate` decimal(20,4),
  `express_model_code` varchar(100),
  `fee` decimal(20,4),
  `feedback` varchar(100),
  `fuel_fee` decimal(20,4),
  `fuel_fee_old` varchar(100),
  `insurance` decimal(20,4),
  `insurance_fee` decimal(20,4),
  `insurance_fee_old` varchar(100),
  `insuraned` decimal(20,4),
  `manager` varchar(100),
  `manager_name` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `non_standard_fee` decimal(20,4),
  `non_standard_fee_old` varchar(100),
  `oper_memo` text,
  `order_id` bigint,
  `other_fee` decimal(20,4),
  `other_fee_old` varchar(100),
  `out_date` datetime,
  `pack_fee` decimal(20,4),
  `pack_fee_old` varchar(100),
  `pick_fee` decimal(20,4),
  `pick_fee_old` varchar(100),
  `principal` varchar(100),
  `quantity` decimal(20,4),
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `refer_no` varchar(100),
  `remote_fee` decimal(20,4),
  `remote_fee_old` varchar(100),
  `rowid` varchar(100),
  `service_provider_id` bigint,
  `ship_fee` decimal(20,4),
  `ship_fee_old` varchar(100),
  `shipping_num` varchar(100),
  `sign_date` datetime,
  `sku` varchar(100),
  `solution` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `status_bill` decimal(20,4),
  `status_fail` varchar(100),
  `status_payment` varchar(100),
  `status_ship` varchar(100),
  `tariff_fee` decimal(20,4),
  `tariff_fee_old` varchar(100),
  `time` datetime,
  `total_amount` decimal(20,4),
  `total_amount_old` varchar(100),
  `transfer_num` varchar(100),
  `type` decimal(20,4),
  `urgency` decimal(20,4),
  `waybill_num` varchar(100)
);
create table t_service_provider (
  id bigint not null auto_increment primary key,
  `account` varchar(100),
  `address` text,
  `contact` varchar(100),
  `cooperation_status` varchar(100),
  `discount` decimal(20,4),
  `memo` text,
  `name` varchar(100),
  `password` varchar(100),
  `phone` varchar(100),
  `prechage` decimal(20,4),
  `status` decimal(20,4),
  `topay` decimal(20,4),
  `torefund` decimal(20,4),
  `website` varchar(100)
);
create table t_service_provider_bill (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_amount` decimal(20,4),
  `bill_id` bigint,
  `bill_num` varchar(100),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `currency` varchar(100),
  `exchange_rate` decimal(20,4),
  `memo` text,
  `order_count` decimal(20,4),
  `original_amount` decimal(20,4),
  `payment_status` decimal(20,4),
  `refer_no` varchar(100),
  `rowid` varchar(100),
  `service_provider_id` bigint,
  `status` decimal(20,4),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100)
);
create table t_service_provider_bill_item (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_id` bigint,
  `bill_num` varchar(100),
  `client_id` bigint,
  `create_date` datetime,
  `currency` varchar(100),
  `description` text,
  `diff_amount` decimal(20,4),
  `diff_weight` decimal(20,4),
  `exchange_rate` decimal(20,4),
  `memo` text,
  `refer_no` varchar(100),
  `rowid` varchar(100),
  `service_provider_amount` decimal(20,4),
  `service_provider_id` bigint,
  `service_provider_weight` decimal(20,4),
  `status` decimal(20,4),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100),
  `weight` decimal(20,4)
);
create table t_service_provider_pay_item (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_num` varchar(100),
  `memo` text,
  `payment_amount` decimal(20,4),
  `payment_id` bigint,
  `topay` decimal(20,4)
);
create table t_service_provider_payment (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `bill_num` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `description` text,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `payment_account` varchar(100),
  `payment_date` datetime,
  `payment_method` decimal(20,4),
  `payment_num` varchar(100),
  `payment_user` varchar(100),
  `service_provider_id` bigint,
  `status` decimal(20,4)
);
create table t_service_provider_refund (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `batch_num` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `refund_amount` decimal(20,4),
  `refund_date` datetime,
  `service_provider_id` bigint,
  `status` decimal(20,4)
);
create table t_service_provider_refund_item (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `description` text,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `orderamount` varchar(100),
  `refund_amount` decimal(20,4),
  `refund_id` bigint,
  `result` varchar(100),
  `status` decimal(20,4),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100)
);
create table t_service_provider_transaction (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `other_account` varchar(100),
  `reference_no` varchar(100),
  `service_provider_id` bigint,
  `system_account` varchar(100),
  `transfer_date` datetime
);
create table t_service_type (
  id bigint not null auto_increment primary key,
  `api_code` varchar(100),
  `api_config` text,
  `cost_price_path` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `price_check` varchar(100),
  `price_id` bigint,
  `service_provider_id` bigint,
  `status` decimal(20,4)
);
create table t_sorting_rule (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `description` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `rule` varchar(100),
  `status` decimal(20,4)
);
create table t_tracking_config (
  id bigint not null auto_increment primary key,
  `alias` varchar(100),
  `code` varchar(100),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `status` decimal(20,4),
  `tracking_status` varchar(100)
);
create table t_tracking_item (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `client_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `days` decimal(20,4),
  `depot_code` varchar(100),
  `distribute_number` varchar(100),
  `distribute_provider` varchar(100),
  `info` text,
  `insurance` decimal(20,4),
  `insuraned` decimal(20,4),
  `local_info` text,
  `location` varchar(100),
  `memo` text,
  `memo1` text,
  `memo2` text,
  `memo3` text,
  `memo4` text,
  `memo5` text,
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `oper_memo` text,
  `order_id` bigint,
  `other_fee` decimal(20,4),
  `out_date` datetime,
  `quantity` decimal(20,4),
  `receiver_addr` varchar(100),
  `receiver_city` varchar(100),
  `receiver_country` varchar(100),
  `receiver_idnumber` varchar(100),
  `receiver_name` varchar(100),
  `receiver_phone` varchar(100),
  `receiver_postcode` varchar(100),
  `receiver_province` varchar(100),
  `receiver_sms` varchar(100),
  `receiver_taxnumber` varchar(100),
  `refer_no` varchar(100),
  `response` text,
  `ship_fee` decimal(20,4),
  `sign_date` datetime,
  `sku` varchar(100),
  `source` varchar(100),
  `standard_info` text,
  `standard_location` varchar(100),
  `status` decimal(20,4),
  `status_payment` varchar(100),
  `time` datetime,
  `tracking_network` varchar(100),
  `transfer_num` varchar(100),
  `waybill_num` varchar(100)
);
create table t_tracking_log (
  id bigint not null auto_increment primary key,
  `days` decimal(20,4),
  `info` text,
  `local_info` text,
  `location` varchar(100),
  `memo` text,
  `place` varchar(100),
  `receive_qty` decimal(20,4),
  `request_time` datetime,
  `response` text,
  `result` varchar(100),
  `shipping_num` varchar(100),
  `source` varchar(100),
  `status` decimal(20,4),
  `time` datetime,
  `tracking_network` varchar(100),
  `tracking_num` varchar(100),
  `transfer_num` varchar(100),
  `transport_num` varchar(100),
  `waybill_num` varchar(100)
);
create table t_tracking_map (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `local_info` text,
  `match_expression` text,
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `name` varchar(100),
  `standard_info` text,
  `status` decimal(20,4),
  `tracking_code` varchar(100),
  `tracking_network` varchar(100),
  `tracking_status` varchar(100),
  `variable_expression` text
);
create table t_tracking_network (
  id bigint not null auto_increment primary key,
  `name` varchar(100),
  `website` varchar(200)
);
create table t_transfer_record (
  id bigint not null auto_increment primary key,
  `amount` decimal(20,4),
  `create_date` datetime,
  `create_user` varchar(100),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `pay_account` varchar(100),
  `request` varchar(100),
  `status` decimal(20,4),
  `tno` varchar(100)
);
create table t_user (
  id bigint not null auto_increment primary key,
  `account` varchar(100),
  `birthday` datetime,
  `create_date` datetime,
  `departmant` varchar(100),
  `email` varchar(100),
  `gender` decimal(20,4),
  `kind` varchar(100),
  `memo` text,
  `msn` varchar(100),
  `name` varchar(100),
  `organization_id` bigint,
  `password` varchar(100),
  `phone` varchar(100),
  `qq` varchar(100),
  `skype` varchar(100),
  `status` decimal(20,4),
  `wechat` varchar(100)
);
create table t_user_role (
  id bigint not null auto_increment primary key,
  `role_id` bigint,
  `user_id` bigint
);
create table t_warehouse (
  id bigint not null auto_increment primary key,
  `address` text,
  `contact_person` varchar(100),
  `contact_phone` varchar(100),
  `name` varchar(100)
);
create table t_warehousing_fee (
  id bigint not null auto_increment primary key,
  `bill_warehousing_fee_id` bigint,
  `create_date` datetime,
  `create_user` varchar(100),
  `fee` decimal(20,4),
  `memo` text,
  `modify_date` datetime,
  `modify_user` varchar(100),
  `quantity` decimal(20,4),
  `sku` varchar(100),
  `status` decimal(20,4),
  `volume` decimal(20,4),
  `warehousing_date` datetime
);
create table t_waybill_number (
  id bigint not null auto_increment primary key,
  `create_date` datetime,
  `create_user` varchar(100),
  `model_code` varchar(100),
  `modify_date` datetime,
  `modify_user` varchar(100),
  `status` decimal(20,4),
  `waybill_num` varchar(100)
);
create table tt_compensation_agreement (
  id bigint not null auto_increment primary key,
  `agreement` varchar(100),
  `arrears_amount` decimal(20,4),
  `bc_amount` decimal(20,4),
  `client_id` bigint,
  `deduction_amount` decimal(20,4),
  `deduction_begin_date` datetime,
  `deduction_end_date` datetime,
  `discount` decimal(20,4),
  `express_model_code` varchar(100),
  `is_can_ship` decimal(20,4),
  `memo` text,
  `pc_amount` decimal(20,4),
  `status` decimal(20,4),
  `total_amount` decimal(20,4)
);
create table tt_compensation_discount (
  id bigint not null auto_increment primary key,
  `client_id` bigint,
  `discount` decimal(20,4),
  `express_model_code` varchar(100)
);
create table tt_goods_compensation (
  id bigint not null auto_increment primary key,
  `category` varchar(100),
  `client_id` bigint,
  `declare_value` decimal(20,4),
  `good_pic` varchar(100),
  `goods_id` bigint,
  `is_agree` decimal(20,4),
  `memo` text,
  `price_max` varchar(100),
  `price_min` varchar(100),
  `product_id` bigint,
  `product_link` varchar(100),
  `quantity` decimal(20,4),
  `renvorio_declare_value` varchar(100),
  `store_id` bigint,
  `store_name` varchar(100)
);
-- Oracle functions the client's SQL calls that MariaDB lacks (created in the default mode, called from ORACLE mode)
set sql_mode = default;
delimiter //
create function to_date(s varchar(100), f varchar(100)) returns datetime deterministic
  return str_to_date(s, replace(replace(replace(replace(replace(replace(upper(f), 'YYYY', '%Y'), 'HH24', '%H'), 'MI', '%i'), 'MM', '%m'), 'DD', '%d'), 'SS', '%s'))//
create function to_number(s varchar(100)) returns decimal(30,10) deterministic
  return cast(s as decimal(30,10))//
create function trunc(d datetime) returns datetime deterministic
  return cast(cast(d as date) as datetime)//
create function nlssort(s varchar(1000), p varchar(100)) returns varbinary(4000) deterministic
  return cast(convert(s using gbk) as binary)//
create aggregate function wm_concat(x text) returns text
begin
  declare r text default null;
  declare continue handler for not found return r;
  loop
    fetch group next row;
    if x is not null then set r = if(r is null, x, concat(r, ',', x)); end if;
  end loop;
end//
create aggregate function wmsys.wm_concat(x text) returns text
begin
  declare r text default null;
  declare continue handler for not found return r;
  loop
    fetch group next row;
    if x is not null then set r = if(r is null, x, concat(r, ',', x)); end if;
  end loop;
end//
delimiter ;
set sql_mode = 'ORACLE';
insert into t_role (id, name, description, permission, status, create_user, create_date) values (1, 'admin', 'every permission', 'AccountEdit,AccountReceivable,Area,AreaAdd,AreaDelete,Bill,BillData,BillDelete,BillDetail,BillPay,BillRelease,BillSendout,BillSendoutAdd,BillWarehouse,BillWarehouseAdd,Charge,ChargeAdd,ChargeDelete,ChargeUpdate,CheckDifference,CheckPrice,ClassificationSet,ClientFunds,Collection,Compensation,CompensationAdd,CostInquiry,CostPriceListManagement,CostPriceManagement,CurstorInfoManagementData,CustomerBalanceInquiry,CustomerClaimsManage,CustomerDataManagementData,CustomerOrderStatemenAnalysis,CustomerSpecialDiscountManagement,CustomerSpecialPriceManagement,Deadline,Depot,Des,DesAdd,DesDelete,DesUpdate,Download,Expressmodel,ExpressmodelAdd,ExpressmodelDelete,ExpressmodelUpdate,Goods,GoodsAdd,GoodsBatchPrintSku,GoodsDelete,GoodsInventoryRec,GoodsManuallySync,GoodsMod,HandSync,InBoundOrderTrack,Indemnity,Inventory,InventoryData,InventoryDataCompensationList,InventorySync,MarketingActivityManagement,OrganizationManagementAdd,OrganizationManagementDelete,OrganizationManagementUpdate,OutOrderTrackManage,OutOrderTrackManageDate,OutOrderTrackManageMod,PreliminaryCost,Q_Client,R_AutoTrackingConfig,R_Deduction,R_ExchangeRate,R_ServiceProvider,R_ServiceType,R_TrackingConfig,R_TrackingStatusConfig,Replenishment,SKUQueryData,SQL,SendInTrackData,Sendin,SendinData,SendinEdit,SendinSend,Sendout,SendoutCancel,SendoutData,SendoutEdit,SendoutMod,SendoutOld,SendoutReCal,SendoutSend,ServiceBill,ServicePManage,ServiceProviderManage,ServiceProviderPayment,ServiceProviderRefund,ServiceTypeManage,SynchronizedSKU,TrackManage,TrackMap,TransactionHistoryQuery,UpdateSkuWeight,UserManagementAdd,UserManagementDelete,UserManagementUpdate,UserManagementUpdatePassword,W_Billing,W_ClientBalance,W_ClientBill,W_Cost,W_ServiceProvider,W_ServiceType,W_SupplierCost,W_SystemTool,W_TrackingConfig,W_TrackingMap,WayBillNumber,WayBillNumberAdd,WayBillNumberDel,WayBillNumberImport,Withhold', 1, 'admin', sysdate);
insert into t_organization (id, name, status) values (1, 'Head office', 1);
insert into t_user (id, account, password, name, status, organization_id) values (1, 'admin', md5('admin'), 'admin', 1, 1);
insert into t_user_role (user_id, role_id) values (1, 1);
-- The config lists the real server keeps: the carrier APIs a service type can connect to (properties: setting name → what it holds)
-- and the tracking networks (name → tracking website)
insert into t_provider_api (code, name, type, properties) values ('UPS', 'UPS', 'express', '{"accountNumber":"UPS account number","clientId":"OAuth client id","clientSecret":"OAuth client secret"}');
insert into t_provider_api (code, name, type, properties) values ('FEDEX', 'FedEx', 'express', '{"accountNumber":"FedEx account number","apiKey":"API key","secretKey":"Secret key"}');
insert into t_provider_api (code, name, type, properties) values ('USPS', 'USPS', 'express', '{"userId":"Web Tools user id","password":"Password"}');
insert into t_provider_api (code, name, type, properties) values ('DHL', 'DHL Express', 'express', '{"accountNumber":"DHL account number","apiKey":"API key","apiSecret":"API secret"}');
insert into t_provider_api (code, name, type, properties) values ('ROYALMAIL', 'Royal Mail', 'express', '{"clientId":"Click & Drop client id","apiKey":"API key"}');
insert into t_tracking_network (name, website) values ('UPS', 'https://www.ups.com/track');
insert into t_tracking_network (name, website) values ('FedEx', 'https://www.fedex.com/fedextrack/');
insert into t_tracking_network (name, website) values ('USPS', 'https://tools.usps.com/go/TrackConfirmAction');
insert into t_tracking_network (name, website) values ('DHL', 'https://www.dhl.com/global-en/home/tracking.html');
insert into t_tracking_network (name, website) values ('Royal Mail', 'https://www.royalmail.com/track-your-item');
insert into t_tracking_network (name, website) values ('Australia Post', 'https://auspost.com.au/mypost/track');
-- Reference data no page creates: two line channels (type 2, the express channels the order problem page's picker lists; status 1 in use) and the
-- currencies a provider's bill is converted with (exchange_rate: one unit in the local currency, CNY)
insert into t_express_model (code, name, type, status, position, published, tracking_network, create_user, create_date) values ('UPS-GROUND', 'UPS Ground', 2, 1, 1, 0, 'UPS', 'admin', sysdate);
insert into t_express_model (code, name, type, status, position, published, tracking_network, create_user, create_date) values ('DHL-EXPRESS', 'DHL Express', 2, 1, 2, 0, 'DHL', 'admin', sysdate);
insert into t_currency (name, exchange_rate) values ('CNY', 1);
insert into t_currency (name, exchange_rate) values ('USD', 7.1);
insert into t_currency (name, exchange_rate) values ('EUR', 7.7);
insert into t_currency (name, exchange_rate) values ('GBP', 9.0);
insert into t_config (`key`, value) values ('cost.type', '运费,保险费,基础费,拣货费,包装费,验货费,偏远费,关税,非标费,燃油费,其他费用');
